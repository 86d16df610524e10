using System;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s {
    /// <summary>
    /// Represents a <see cref="TimeSeriesBase">time series</see> containing <see cref="DataSample"/> acquired by a <see cref="DataConnector"/> during a <see cref="DataConnector.Acquire()"/>.
    /// </summary>
    public sealed class DataConnectorAcquiredTimeSeries {
        #region private fields
        /// <summary>
        /// Summary of one acquired series: sample count and the first and last sample times.
        /// </summary>
        private readonly TimeSeriesBase instance;
        private readonly Int32 dataSampleCount;
        private readonly DateTime firstDataSampleTime;
        private readonly DateTime lastDataSampleTime;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredTimeSeries"/> class.
        /// </summary>
        /// <param name="instance">The <see cref="TimeSeriesBase"/>.</param>
        /// <param name="dataSampleCount">The number of <see cref="DataSample"/>.</param>
        /// <param name="firstDataSampleTime">The time of the first <see cref="DataSample"/>.</param>
        /// <param name="lastDataSampleTime">The time of the last <see cref="DataSample"/>.</param>
        public DataConnectorAcquiredTimeSeries(TimeSeriesBase instance, Int32 dataSampleCount, DateTime firstDataSampleTime, DateTime lastDataSampleTime) {
            ValidationHelper.IsNotNull(instance);
            // Only series that received at least one sample are described, so the times below
            // always refer to real samples.
            ValidationHelper.IsGreaterThan(dataSampleCount, 0);
            ValidationHelper.IsUtcDateTime(firstDataSampleTime);
            ValidationHelper.HasNoMillisecond(firstDataSampleTime);
            ValidationHelper.IsUtcDateTime(lastDataSampleTime);
            ValidationHelper.HasNoMillisecond(lastDataSampleTime);
            // The first and last times may be equal; that happens when one sample was acquired, or
            // all samples share a time.
            ValidationHelper.IsGreaterOrEqualThan(lastDataSampleTime, firstDataSampleTime);

            this.instance = instance;
            this.dataSampleCount = dataSampleCount;
            this.firstDataSampleTime = firstDataSampleTime;
            this.lastDataSampleTime = lastDataSampleTime;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets the <see cref="TimeSeriesBase"/>.
        /// </summary>
        public TimeSeriesBase Instance => instance;

        /// <summary>
        /// Gets the number of <see cref="DataSample"/>.
        /// </summary>
        public Int32 DataSampleCount => dataSampleCount;

        /// <summary>
        /// Gets the time of the first <see cref="DataSample"/>.
        /// </summary>
        public DateTime FirstDataSampleTime => firstDataSampleTime;

        /// <summary>
        /// Gets the time of the last <see cref="DataSample"/>.
        /// </summary>
        public DateTime LastDataSampleTime => lastDataSampleTime;
        #endregion

        #region public overriden methods
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override String ToString()
            => StringHelper.FormatCurrentCulture("{0}: {1} => {2} (Count: {3})", Instance.Name, FirstDataSampleTime, LastDataSampleTime, DataSampleCount);
        #endregion
    }
}
