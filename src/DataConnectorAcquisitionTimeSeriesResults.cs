/*
 * Immutable summary of one acquired time series, kept for older callers: the series, its sample
 * count and the times of its first and last sample. The constructor requires a positive count, UTC
 * whole-second times and a last time not before the first. DataConnectorAcquisitionResults creates
 * one of these for each acquired series. ToString formats the name, time range and count in the
 * current culture.
 */
using System;
using FendaVia.Em2s.TimeSeries;
// ReSharper disable once CheckNamespace
namespace FendaVia.Em2s
{
    [Obsolete("Use the DataConnectorAcquiredTimeSeries class instead with the AcquiredTimeSeries property in the DataConnectorAcquisitionResults class")]
    public sealed class DataConnectorAcquisitionTimeSeriesResults
    {
        private readonly TimeSeriesBase instance;
        private readonly int dataSampleCount;
        private readonly DateTime firstDataSampleTime;
        private readonly DateTime lastDataSampleTime;
        internal DataConnectorAcquisitionTimeSeriesResults(TimeSeriesBase instance, int dataSampleCount, DateTime firstDataSampleTime, DateTime lastDataSampleTime)
        {
            ValidationHelper.IsNotNull(instance, "instance");
            // A series with zero samples cannot be represented by this type.
            ValidationHelper.IsGreaterThan(dataSampleCount, 0);
            ValidationHelper.IsUtcDateTime(firstDataSampleTime, "firstDataSampleTime");
            ValidationHelper.HasNoMillisecond(firstDataSampleTime, "firstDataSampleTime");
            ValidationHelper.IsUtcDateTime(lastDataSampleTime, "lastDataSampleTime");
            ValidationHelper.HasNoMillisecond(lastDataSampleTime, "lastDataSampleTime");
            // Equal times are accepted, as for a series with a single sample.
            ValidationHelper.IsGreaterOrEqualThan(lastDataSampleTime, firstDataSampleTime);
            this.instance = instance;
            this.dataSampleCount = dataSampleCount;
            this.firstDataSampleTime = firstDataSampleTime;
            this.lastDataSampleTime = lastDataSampleTime;
        }
        public TimeSeriesBase Instance => instance;
        public int DataSampleCount => dataSampleCount;
        public DateTime FirstDataSampleTime => firstDataSampleTime;
        public DateTime LastDataSampleTime => lastDataSampleTime;
        public override string ToString()
        {
            return StringHelper.FormatCurrentCulture("{0}: {1} => {2} (Count: {3})", Instance.Name, FirstDataSampleTime, LastDataSampleTime, DataSampleCount);
        }
    }
}
