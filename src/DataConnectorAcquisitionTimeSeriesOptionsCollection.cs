/*
 * Collects the per-series acquisition options that belong to one DataConnectorAcquisitionOptions
 * owner. Add with only a series reuses the owner's interval as it is. AddUntil and the
 * three-argument Add build a narrower interval, which must be UTC, in whole seconds and inside the
 * owner's interval. AddUntil hands over to the three-argument Add with no start. Each Add stores
 * the new item in the base non-null collection and returns it.
 */
using System;
using System.Diagnostics.Contracts;
using FendaVia.Em2s.Collections;
using FendaVia.Em2s.TimeSeries;
namespace FendaVia.Em2s
{
    public sealed class DataConnectorAcquisitionTimeSeriesOptionsCollection : NonNullItemCollection<DataConnectorAcquisitionTimeSeriesOptions>
	{
        /// <summary>
        /// Owner whose IntervalTime is used as is by Add and bounds every interval given to the
        /// three-argument Add.
        /// </summary>
        private readonly DataConnectorAcquisitionOptions options;
        internal DataConnectorAcquisitionTimeSeriesOptionsCollection(DataConnectorAcquisitionOptions options)
		{
            ValidationHelper.IsNotNull(options, "options");
            this.options = options;
		}
        public DataConnectorAcquisitionTimeSeriesOptions Add(TimeSeriesBase timeSeries)
		{
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            // No containment check is needed because the interval is the owner's own, but the item
            // constructor still requires that interval to have an end.
            DataConnectorAcquisitionTimeSeriesOptions item = new DataConnectorAcquisitionTimeSeriesOptions(timeSeries, options.IntervalTime);
            Add(item);
            return item;
		}
        public DataConnectorAcquisitionTimeSeriesOptions AddUntil(TimeSeriesBase timeSeries, DateTime endTime)
		{
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            ValidationHelper.HasNoMillisecond(endTime, "endTime");
            ValidationHelper.IsUtcDateTime(endTime, "endTime");
            // A null start gives an interval open at its start, and the containment check in Add
            // still applies to it.
            return Add(timeSeries, null, endTime);
		}
        public DataConnectorAcquisitionTimeSeriesOptions Add(TimeSeriesBase timeSeries, DateTime? startTime, DateTime endTime)
		{
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            ValidationHelper.HasNoMillisecond(startTime, "startTime");
            ValidationHelper.IsUtcDateTime(startTime, "startTime");
            ValidationHelper.HasNoMillisecond(endTime, "endTime");
            ValidationHelper.IsUtcDateTime(endTime, "endTime");
            // A start equal to the end is accepted and gives a zero-length interval.
            ContractReboot.Requires<ArgumentOutOfRangeException>(!startTime.HasValue || startTime.Value <= endTime);
            IntervalTime intervalTime = new IntervalTime(startTime, endTime);
            // The check runs before anything is added, so a rejected interval leaves the
            // collection unchanged.
            if (!options.IntervalTime.Contains(intervalTime))
            {
                throw new ArgumentException(ConnectorsResources.AcquisitionIntervalTimeTimeSeriesSourceOutside);
            }
            DataConnectorAcquisitionTimeSeriesOptions item = new DataConnectorAcquisitionTimeSeriesOptions(timeSeries, intervalTime);
            Add(item);
            return item;
		}
	}
}
