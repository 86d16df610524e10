/*
 * Pairs one time series, whose source must be a data connector source, with the UTC window to
 * acquire for it. The constructor checks that both bounds are whole-second UTC times and that
 * start does not come after end.
 */
using System;
using System.Diagnostics.Contracts;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s {
    public sealed class DataConnectorAcquisitionContextTimeSeries {
        #region Private fields
        private readonly TimeSeriesBase timeSeries;
        private readonly DateTime startTime;
        private readonly DateTime endTime;

        #endregion

        #region Internal constructors
        /// <summary>
        /// A zero-length window is accepted, because equal bounds pass the less-or-equal check,
        /// e.g. 10:00:00 to 10:00:00.
        /// </summary>
        internal DataConnectorAcquisitionContextTimeSeries(TimeSeriesBase timeSeries, DateTime startTime, DateTime endTime) {
            ValidationHelper.IsNotNull(timeSeries);
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            ValidationHelper.IsUtcDateTime(startTime);
            ValidationHelper.HasNoMillisecond(startTime);
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);
            ValidationHelper.IsLessOrEqualThan(startTime, endTime);

            this.timeSeries = timeSeries;
            this.startTime = startTime;
            this.endTime = endTime;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The cast relies on the constructor's check that the source implements
        /// IDataConnectorTimeSeriesSource, and it reads TimeSeries.Source again on each call
        /// instead of storing it.
        /// </summary>
        public IDataConnectorTimeSeriesSource Source => (IDataConnectorTimeSeriesSource)TimeSeries.Source;

        public TimeSeriesBase TimeSeries => timeSeries;

        public DateTime StartTime => startTime;

        public DateTime EndTime => endTime;
        #endregion

        #region Public methods
        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override String ToString()
            => StringHelper.FormatCurrentCulture("{0}: {1} => {2} (Id: {3})", TimeSeries.Name, StartTime, EndTime, TimeSeries.Id);
        #endregion
    }
}
