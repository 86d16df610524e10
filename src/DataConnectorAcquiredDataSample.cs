using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s {
    /// <summary>
    /// Acquired <see cref="DataSample"/> from <see cref="DataConnector"/> <see cref="ITimeSeriesSource"/>.
    /// </summary>
    public abstract class DataConnectorAcquiredDataSample {
        #region private fields
        private readonly DateTime time;
        #endregion
        
        #region constructors
        /// <summary>
        /// Shared base for the missing-sample path: status starts as Raw, tags empty, IsIgnored
        /// false and UpdatedTime is taken at construction.
        /// </summary>
        private protected DataConnectorAcquiredDataSample(DateTime time, Boolean isValid, Boolean isMissing, DataSampleQuality quality = DataSampleQuality.Good) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            // Times here are local to the source and carry no zone; conversion to UTC happens
            // later, in ConvertToDataSample, where the caller supplies the UTC time.
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            this.time = time;

            IsValid = isValid;
            IsMissing = isMissing;

            Status = DataSampleStatus.Raw;
            Quality = quality;
            UpdatedTime = DateTimeHelper.UtcNowPrecise;
            // All samples built here share the one empty tag collection instead of allocating a
            // new one each time.
            Tags = DataConnectorAcquiredDataSampleTagCollection.Empty;
        }

        /// <summary>
        /// Full base constructor; UpdatedTime must already be UTC, while Time must stay
        /// Unspecified, so the two kinds are checked separately.
        /// </summary>
        private protected DataConnectorAcquiredDataSample(DateTime time, Boolean isValid, Boolean isMissing, Boolean isIgnored, DataSampleStatus status, DataSampleQuality quality, IEnumerable<KeyValuePair<String, String>> tags, DateTime updatedTime) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ValidationHelper.IsNotNull(tags);
            ValidationHelper.IsUtcDateTime(updatedTime);
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            this.time = time;

            IsValid = isValid;
            IsMissing = isMissing;
            IsIgnored = isIgnored;

            Status = status;
            Quality = quality;
            UpdatedTime = updatedTime;
            // The tags are copied into an array, so later changes to the caller's sequence do not
            // reach this sample.
            Tags = new DataConnectorAcquiredDataSampleTagCollection(tags);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the time (<see cref="DateTimeKind.Unspecified"/>) of the <see cref="DataConnectorAcquiredDataSample"/>.
        /// </summary>
        public DateTime Time => time;

        /// <summary>
        /// Gets a value indicating whether the <see cref="DataConnectorAcquiredDataSample"/> is valid (<c>true</c>) or to be discarded (<c>false</c>).
        /// </summary>
        public Boolean IsValid { get; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DataConnectorAcquiredDataSample"/> is missing (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public Boolean IsMissing { get; }

        /// <summary>
        /// Gets a value indicating whether the sample is ignored in triggered computations.
        /// </summary>
        /// <remarks>
        /// This property is contextual: <c>true</c> if the source or the instance is disabled.
        /// </remarks>
        public Boolean IsIgnored { get; }

        /// <summary>
        /// Gets the computation status of the <see cref="DataSample"/>.
        /// </summary>
        public DataSampleStatus Status { get; }

        /// <summary>
        /// Gets the quality of the <see cref="DataSample"/>.
        /// </summary>
        public DataSampleQuality Quality { get; }

        /// <summary>
        /// Gets the last update time of the <see cref="DataSample"/>. <see cref="DateTime.Kind"/> is always <see cref="DateTimeKind.Utc"/>.
        /// </summary>
        public DateTime UpdatedTime { get; }

        /// <summary>
        /// Gets the collection of tags associated with the <see cref="DataConnectorAcquiredDataSample"/>.
        /// </summary>
        public DataConnectorAcquiredDataSampleTagCollection Tags { get; }
        #endregion

        #region internal methods
        /// <summary>
        /// Converts the <see cref="DataConnectorAcquiredDataSample"/> to <see cref="DataSample"/>.
        /// </summary>
        /// <param name="utcTime">The time of the <see cref="DataSample"/>.</param>
        /// <param name="propagateStatus">Propagates the <see cref="Status"/> of the  <see cref="DataConnectorAcquiredDataSample"/> to the new <see cref="DataSample"/>.</param>
        /// <param name="propagateQuality">Propagates the <see cref="Quality"/> of the <see cref="DataConnectorAcquiredDataSample"/> to the new <see cref="DataSample"/>.</param>
        /// <param name="propagateTags">Propagates the <see cref="Tags"/> of the <see cref="DataConnectorAcquiredDataSample"/> to the new <see cref="DataSample"/>.</param>
        /// <param name="propagateUpdatedTime">Propagates the <see cref="UpdatedTime"/> of the <see cref="DataConnectorAcquiredDataSample"/> to the new <see cref="DataSample"/>.</param>
        /// <param name="propagateIsIgnored">Propagates the <see cref="IsIgnored"/> of the <see cref="DataConnectorAcquiredDataSample"/> to the new <see cref="DataSample"/>.</param>
        /// <returns>A <see cref="DataSample"/> converted from the <see cref="DataConnectorAcquiredDataSample"/>.</returns>
        internal abstract DataSample ConvertToDataSample(DateTime utcTime, Boolean propagateStatus = false, Boolean propagateQuality = false, Boolean propagateTags = false, Boolean propagateUpdatedTime = false, Boolean propagateIsIgnored = false);
        #endregion
    }

    /// <summary>
    /// Typed <see cref="DataConnectorAcquiredDataSample"/>.
    /// </summary>
    /// <typeparam name="TValue">Type of value of <see cref="DataSample{TValue}"/>.</typeparam>
    public class DataConnectorAcquiredDataSample<TValue> : DataConnectorAcquiredDataSample {
        /// <summary>
        /// Not read directly by callers; the Value getter guards it against missing samples.
        /// </summary>
        private TValue value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredDataSample{TValue}"/> class.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <param name="value">Value of the <see cref="DataSample"/>.</param>
        public DataConnectorAcquiredDataSample(DateTime time, TValue value) : this(time, value, true) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredDataSample{TValue}"/> class.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <param name="value">Value of the <see cref="DataSample"/>.</param>
        /// <param name="isValid"><see cref="IsValid"/>.</param>
        /// <param name="quality"><see cref="Quality"/>.</param>
        public DataConnectorAcquiredDataSample(DateTime time, TValue value, Boolean isValid, DataSampleQuality quality = DataSampleQuality.Good) : base(time, isValid, false, false, DataSampleStatus.Raw, quality, Enumerable.Empty<KeyValuePair<String, String>>(), DateTimeHelper.UtcNowPrecise) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredDataSample{TValue}"/> class.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <param name="value">Value of the <see cref="DataSample"/>.</param>
        /// <param name="isValid"><see cref="IsValid"/>.</param>
        /// <param name="isIgnored"><see cref="IsIgnored"/>.</param>
        /// <param name="status"><see cref="Status"/>.</param>
        /// <param name="quality"><see cref="Quality"/>.</param>
        /// <param name="tags"><see cref="Tags"/>.</param>
        /// <param name="updatedTime"><see cref="UpdatedTime"/>.</param>
        public DataConnectorAcquiredDataSample(DateTime time, TValue value, Boolean isValid, Boolean isIgnored, DataSampleStatus status, DataSampleQuality quality, IEnumerable<KeyValuePair<String, String>> tags, DateTime updatedTime) : base(time, isValid, false, isIgnored, status, quality, tags, updatedTime) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ValidationHelper.IsNotNull(status);
            ValidationHelper.IsNotNull(tags);
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredDataSample{TValue}"/> class.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <param name="isValid">Is valid.</param>
        private protected DataConnectorAcquiredDataSample(DateTime time, Boolean isValid, DataSampleQuality quality = DataSampleQuality.Good) : base(time, isValid, true, quality) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);
        }

        /// <summary>
        /// Gets the value of the <see cref="DataConnectorAcquiredDataSample{TValue}"/>.
        /// </summary>
        /// <remarks>
        /// You cannot retrieve the value of <see cref="IsMissing"/> <see cref="DataConnectorAcquiredDataSample{TValue}"/>.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        /// <see cref="IsMissing"/> is <c>true</c>.
        /// </exception>
        public TValue Value {
            get {
                // Reading a missing sample's value throws instead of returning default(TValue), so
                // a placeholder cannot be stored as a real reading.
                if (IsMissing)
                    throw new InvalidOperationException(ConnectorsResources.UnableToRetrieveValueOfMissingAcquiredDataSample);

                return value;
            }
            // Internal setter lets the connector replace a value after construction; it does not
            // check IsMissing.
            internal set => this.value = value;
        }

        /// <summary>
        /// Creates a <see cref="DataConnectorAcquiredDataSample{TValue}"/> representing a data missing at a specified time.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <returns>A <see cref="DataConnectorAcquiredDataSample{TValue}"/> representing a data missing at a specified time.</returns>
        public static DataConnectorAcquiredDataSample<TValue> CreateMissing(DateTime time) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            return CreateMissing(time, isValid: true);
        }

        /// <summary>
        /// Creates a <see cref="DataConnectorAcquiredDataSample{TValue}"/> representing a data missing at a specified time.
        /// </summary>
        /// <param name="time">Time of the <see cref="DataSample"/> as <see cref="DateTimeKind.Unspecified"/>.</param>
        /// <param name="isValid">Is valid.</param>
        /// <returns>A <see cref="DataConnectorAcquiredDataSample{TValue}"/> representing a data missing at a specified time.</returns>
        public static DataConnectorAcquiredDataSample<TValue> CreateMissing(DateTime time, Boolean isValid, DataSampleQuality quality = DataSampleQuality.Good) {
            ValidationHelper.HasNoMillisecond(time, nameof(time));
            ContractReboot.Requires<ArgumentException>(time.Kind == DateTimeKind.Unspecified);

            return new DataConnectorAcquiredDataSample<TValue>(time, isValid, quality);
        }

        /// <summary>
        /// Converts to its string representation.
        /// </summary>
        /// <returns>A string representation of the value of the current object.</returns>
        public override String ToString() {
            // Checked first because formatting Value on a missing sample would throw.
            if (IsMissing)
                return StringHelper.FormatCurrentCulture("{0} => Missing (IsValid={1})", Time, IsValid);

            return StringHelper.FormatCurrentCulture("{0} => {1} (IsValid={2})", Time, Value, IsValid);
        }

        /// <summary>
        /// The acquired Time is not used; the caller supplies the converted UTC time, which must be
        /// whole seconds.
        /// </summary>
        internal override DataSample ConvertToDataSample(DateTime utcTime, Boolean propagateStatus = false, Boolean propagateQuality = false, Boolean propagateTags = false, Boolean propagateUpdatedTime = false, Boolean propagateIsIgnored = false) {
            ValidationHelper.IsUtcDateTime(utcTime, nameof(utcTime));
            ValidationHelper.HasNoMillisecond(utcTime, nameof(utcTime));

            DataSampleBuilder<TValue> builder;

            // A missing sample becomes a missing DataSample rather than one holding the default
            // value.
            if (IsMissing)
                builder = DataSample<TValue>.CreateMissing(utcTime);
            else
                builder = DataSample.Create(utcTime, Value);

            // Validity is always carried over; status, quality and ignored state fall back to Raw,
            // Good and false unless their flag is set.
            builder = builder
                .WithStatus(propagateStatus ? Status : DataSampleStatus.Raw)
                .WithValidity(IsValid)
                .WithQuality(propagateQuality ? Quality : DataSampleQuality.Good)
                .WithIgnoredState(propagateIsIgnored && IsIgnored);

            // Without this flag the builder keeps its own update time instead of the acquisition
            // time.
            if (propagateUpdatedTime)
                builder.WithUpdatedTime(UpdatedTime);

            if (propagateTags) {
                foreach (KeyValuePair<String, String> tag in Tags)
                    builder.WithTag(tag.Key, tag.Value);
            }

            // The builder is cast to the typed DataSample, which completes the build.
            return (DataSample<TValue>)builder;
        }
    }
}
