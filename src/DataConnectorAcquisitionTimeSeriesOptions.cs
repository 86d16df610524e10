/*
 * Pairs one time series fed by a data connector source with the interval over which it is
 * acquired. The constructor requires a connector source and an interval with an end, which lets
 * EndTime unwrap End.Value without a null check.
 */
using System;
using System.Diagnostics.Contracts;
using FendaVia.Em2s.Collections;
using FendaVia.Em2s.TimeSeries;
namespace FendaVia.Em2s
{
    public sealed class DataConnectorAcquisitionTimeSeriesOptions
	{
        private readonly TimeSeriesBase timeSeries;
        private readonly IntervalTime intervalTime;
        internal DataConnectorAcquisitionTimeSeriesOptions(TimeSeriesBase timeSeries, IntervalTime intervalTime)
		{
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            ValidationHelper.IsNotNull(intervalTime.End, "End");
            this.timeSeries = timeSeries;
            this.intervalTime = intervalTime;
		}
        /// <summary>
        /// The cast holds because the constructor required the source to implement this interface.
        /// </summary>
        public IDataConnectorTimeSeriesSource Source => (IDataConnectorTimeSeriesSource)this.TimeSeries.Source;
        /// <summary>
        /// A null start leaves the interval open at its start.
        /// </summary>
        public DateTime? StartTime => intervalTime.Start;
        public DateTime EndTime => intervalTime.End.Value;
        public TimeSeriesBase TimeSeries => timeSeries;
    }
}
