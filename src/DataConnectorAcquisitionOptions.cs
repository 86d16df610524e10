using System;
using System.Diagnostics.Contracts;
using System.Threading;
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s {
    /// <summary>
    /// Defines acquisition options for a <see cref="DataConnector.Acquire(DataConnectorAcquisitionOptions)"/>.
    /// </summary>
    public sealed class DataConnectorAcquisitionOptions : AcquisitionOptionsBase {
        #region private fields
        private readonly DataConnectorAcquisitionTimeSeriesOptionsCollection timeSeriesSources;
        private Boolean deletePreviousDataSamples;
        private Boolean updateLastAcquisitionTime;
        #endregion

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquisitionOptions"/> class.
        /// </summary>
        /// <param name="startTime">Start time of the acquisition time window.</param>
        /// <param name="endTime">End time of the acquisition time window.</param>
        public DataConnectorAcquisitionOptions(DateTime? startTime, DateTime endTime) : this(startTime, endTime, CancellationToken.None) {
            // A null start means the window has no lower bound.
            ContractReboot.Requires<ArgumentOutOfRangeException>(startTime == null || startTime.Value <= endTime);
            ValidationHelper.IsUtcDateTime(startTime);
            ValidationHelper.HasNoMillisecond(startTime);
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquisitionOptions"/> class.
        /// </summary>
        /// <param name="startTime">Start time of the acquisition time window.</param>
        /// <param name="endTime">End time of the acquisition time window.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public DataConnectorAcquisitionOptions(DateTime? startTime, DateTime endTime, CancellationToken cancellationToken) : this(startTime, endTime, cancellationToken, FendaVia.Em2s.Progress.None) {
            ContractReboot.Requires<ArgumentOutOfRangeException>(startTime == null || startTime.Value <= endTime);
            ValidationHelper.IsUtcDateTime(startTime);
            ValidationHelper.HasNoMillisecond(startTime);
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquisitionOptions"/> class.
        /// </summary>
        /// <param name="startTime">Start time of the acquisition time window.</param>
        /// <param name="endTime">End time of the acquisition time window.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="progress">Processing progress.</param>
        public DataConnectorAcquisitionOptions(DateTime? startTime, DateTime endTime, CancellationToken cancellationToken, IProgress progress) : base(startTime, endTime, cancellationToken, progress) {
            ContractReboot.Requires<ArgumentOutOfRangeException>(startTime == null || startTime.Value <= endTime);
            ValidationHelper.IsUtcDateTime(startTime);
            ValidationHelper.HasNoMillisecond(startTime);
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);
            ValidationHelper.IsNotNull(progress);

            // Created last so the per-series collection gets a fully built options object.
            timeSeriesSources = new DataConnectorAcquisitionTimeSeriesOptionsCollection(this);
            // Updating the last acquisition time is the default; DeletePreviousDataSamples
            // defaults to false.
            updateLastAcquisitionTime = true;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets an instance of the <see cref="DataConnectorAcquisitionOptions"/> class to acquire all <see cref="DataSample"/> 
        /// until current time.
        /// </summary>
        /// <returns>A new instance of the <see cref="DataConnectorAcquisitionOptions"/></returns>
        public static DataConnectorAcquisitionOptions UntilNow() {
            // Rounded because every acquisition time must have no milliseconds; the unrounded
            // clock would fail that check.
            DataConnectorAcquisitionOptions options = Until(DateTime.UtcNow.RoundToSeconds(), CancellationToken.None);
            // Extending the window lets the source's own maximum time go past the moment captured
            // above.
            options.ExtendAcquisitionWindow = true;

            return options;
        }

        /// <summary>
        /// Gets an instance of the <see cref="DataConnectorAcquisitionOptions"/> class to acquire all <see cref="DataSample"/> at a specified 
        /// cancellation request and until current time.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="progress">Processing progress.</param>
        /// <returns>A new instance of the <see cref="DataConnectorAcquisitionOptions"/></returns>
        public static DataConnectorAcquisitionOptions UntilNow(CancellationToken cancellationToken, IProgress progress) {
            DataConnectorAcquisitionOptions options = Until(DateTime.UtcNow.RoundToSeconds(), cancellationToken, progress);
            options.ExtendAcquisitionWindow = true;

            return options;
        }

        /// <summary>
        /// Gets an instance of the <see cref="DataConnectorAcquisitionOptions"/> class to acquire all <see cref="DataSample"/> until a specified time.
        /// </summary>
        /// <param name="endTime">End time</param>
        /// <returns>A new instance of the <see cref="DataConnectorAcquisitionOptions"/></returns>
        public static DataConnectorAcquisitionOptions Until(DateTime endTime) {
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);

            return Until(endTime, CancellationToken.None);
        }

        /// <summary>
        /// Gets an instance of the <see cref="DataConnectorAcquisitionOptions"/> class to acquire all <see cref="DataSample"/> at a specified 
        /// cancellation request until a specified time.
        /// </summary>
        /// <param name="endTime">End time</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>A new instance of the <see cref="DataConnectorAcquisitionOptions"/></returns>
        public static DataConnectorAcquisitionOptions Until(DateTime endTime, CancellationToken cancellationToken) {
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);

            // No start time, so acquisition begins wherever each series or source decides.
            return new DataConnectorAcquisitionOptions(null, endTime, cancellationToken);
        }

        /// <summary>
        /// Gets an instance of the <see cref="DataConnectorAcquisitionOptions"/> class to acquire all <see cref="DataSample"/> at a specified 
        /// cancellation request until a specified time.
        /// </summary>
        /// <param name="endTime">End time</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="progress">Processing progress.</param>
        /// <returns>A new instance of the <see cref="DataConnectorAcquisitionOptions"/></returns>
        public static DataConnectorAcquisitionOptions Until(DateTime endTime, CancellationToken cancellationToken, IProgress progress) {
            ValidationHelper.IsUtcDateTime(endTime);
            ValidationHelper.HasNoMillisecond(endTime);

            return new DataConnectorAcquisitionOptions(null, endTime, cancellationToken, progress);
        }

        #endregion

        #region public properties
        /// <summary>
        /// Gets the collection of "time series source" specific options.
        /// </summary>
        public DataConnectorAcquisitionTimeSeriesOptionsCollection TimeSeriesSources => timeSeriesSources;

        /// <summary>
        /// Gets or sets a value indicating whether all past <see cref="DataSample"/> of the <see cref="TimeSeries.TimeSeriesBase"/> should be deleted before.
        /// </summary>
        public Boolean DeletePreviousDataSamples {
            get => deletePreviousDataSamples;
            set => deletePreviousDataSamples = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether last acquisition time of the <see cref="TimeSeries.TimeSeriesBase"/> should be updated.
        /// </summary>
        public Boolean UpdateLastAcquisitionTime {
            get => updateLastAcquisitionTime;
            set => updateLastAcquisitionTime = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the acquisition window should be extended to the maximum acquisition time of
        /// the connected time series source.
        /// </summary>
        public Boolean ExtendAcquisitionWindow { get; set; }
        #endregion
    }
}
