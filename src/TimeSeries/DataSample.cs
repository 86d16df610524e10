using System;
using System.Collections.Generic;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// Computation status of a data sample.
    /// </summary>
    public enum DataSampleStatus
    {
        /// <summary>
        /// As acquired.
        /// </summary>
        Raw,

        /// <summary>
        /// Computed from other data samples.
        /// </summary>
        Computed,
    }

    /// <summary>
    /// Quality of a data sample.
    /// </summary>
    public enum DataSampleQuality
    {
        /// <summary>
        /// Good.
        /// </summary>
        Good,

        /// <summary>
        /// Bad.
        /// </summary>
        Bad,
    }

    /// <summary>
    /// A data sample of a time series.
    /// </summary>
    public abstract class DataSample
    {
        private protected DataSample(DateTime time, bool isMissing, bool isValid, bool isIgnored, DataSampleStatus status, DataSampleQuality quality, DateTime updatedTime, IReadOnlyDictionary<string, string> tags)
        {
            this.Time = time;
            this.IsMissing = isMissing;
            this.IsValid = isValid;
            this.IsIgnored = isIgnored;
            this.Status = status;
            this.Quality = quality;
            this.UpdatedTime = updatedTime;
            this.Tags = tags;
        }

        /// <summary>
        /// Gets the time.
        /// </summary>
        public DateTime Time { get; }

        /// <summary>
        /// Gets whether the data sample is missing: it has no value.
        /// </summary>
        public bool IsMissing { get; }

        /// <summary>
        /// Gets whether the data sample is valid.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Gets whether the data sample is ignored in computations.
        /// </summary>
        public bool IsIgnored { get; }

        /// <summary>
        /// Gets the computation status.
        /// </summary>
        public DataSampleStatus Status { get; }

        /// <summary>
        /// Gets the quality.
        /// </summary>
        public DataSampleQuality Quality { get; }

        /// <summary>
        /// Gets the last update time.
        /// </summary>
        public DateTime UpdatedTime { get; }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        public IReadOnlyDictionary<string, string> Tags { get; }

        /// <summary>
        /// Creates a builder of a data sample of <paramref name="value"/> at <paramref name="time"/>.
        /// </summary>
        public static DataSampleBuilder<T> Create<T>(DateTime time, T value) => new DataSampleBuilder<T>(time, value);
    }

    /// <summary>
    /// A data sample of <typeparamref name="TValue"/> value.
    /// </summary>
    /// <typeparam name="TValue">Type of the value.</typeparam>
    public sealed class DataSample<TValue> : DataSample
    {
        internal DataSample(DateTime time, TValue value, bool isMissing, bool isValid, bool isIgnored, DataSampleStatus status, DataSampleQuality quality, DateTime updatedTime, IReadOnlyDictionary<string, string> tags)
            : base(time, isMissing, isValid, isIgnored, status, quality, updatedTime, tags)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets the value; the default value when the data sample is missing.
        /// </summary>
        public TValue Value { get; }

        /// <summary>
        /// Creates a builder of a missing data sample at <paramref name="time"/>.
        /// </summary>
        public static DataSampleBuilder<TValue> CreateMissing(DateTime time) => new DataSampleBuilder<TValue>(time, default, isMissing: true);

        /// <summary>
        /// Creates a builder holding the fields of this data sample, except its update time.
        /// </summary>
        public DataSampleBuilder<TValue> Create()
        {
            var builder = new DataSampleBuilder<TValue>(this.Time, this.Value, this.IsMissing)
                .WithStatus(this.Status)
                .WithValidity(this.IsValid)
                .WithQuality(this.Quality)
                .WithIgnoredState(this.IsIgnored);

            foreach (var tag in this.Tags)
            {
                builder.WithTag(tag.Key, tag.Value);
            }

            return builder;
        }
    }

    /// <summary>
    /// Builds a <see cref="DataSample{TValue}"/>: raw, valid, of good quality, not ignored and without tags unless told otherwise.
    /// </summary>
    /// <typeparam name="TValue">Type of the value.</typeparam>
    public sealed class DataSampleBuilder<TValue>
    {
        private readonly DateTime time;
        private readonly bool isMissing;
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        private TValue value;
        private DataSampleStatus status = DataSampleStatus.Raw;
        private bool isValid = true;
        private DataSampleQuality quality = DataSampleQuality.Good;
        private bool isIgnored;
        private DateTime? updatedTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSampleBuilder{TValue}"/> class.
        /// </summary>
        /// <param name="time">Time of the data sample.</param>
        /// <param name="value">Value of the data sample.</param>
        public DataSampleBuilder(DateTime time, TValue value)
            : this(time, value, false)
        {
        }

        internal DataSampleBuilder(DateTime time, TValue value, bool isMissing)
        {
            this.time = time;
            this.value = value;
            this.isMissing = isMissing;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        public DataSampleBuilder<TValue> WithValue(TValue value)
        {
            this.value = value;
            return this;
        }

        /// <summary>
        /// Sets the computation status.
        /// </summary>
        public DataSampleBuilder<TValue> WithStatus(DataSampleStatus status)
        {
            this.status = status;
            return this;
        }

        /// <summary>
        /// Sets the validity.
        /// </summary>
        public DataSampleBuilder<TValue> WithValidity(bool isValid)
        {
            this.isValid = isValid;
            return this;
        }

        /// <summary>
        /// Sets the quality.
        /// </summary>
        public DataSampleBuilder<TValue> WithQuality(DataSampleQuality quality)
        {
            this.quality = quality;
            return this;
        }

        /// <summary>
        /// Sets whether the data sample is ignored in computations.
        /// </summary>
        public DataSampleBuilder<TValue> WithIgnoredState(bool isIgnored)
        {
            this.isIgnored = isIgnored;
            return this;
        }

        /// <summary>
        /// Sets the last update time; without it, the time of <see cref="Build"/> is taken.
        /// </summary>
        public DataSampleBuilder<TValue> WithUpdatedTime(DateTime updatedTime)
        {
            this.updatedTime = updatedTime;
            return this;
        }

        /// <summary>
        /// Adds or replaces a tag.
        /// </summary>
        public DataSampleBuilder<TValue> WithTag(string key, string value)
        {
            ValidationHelper.IsNotNull(key, nameof(key));

            this.tags[key] = value;
            return this;
        }

        /// <summary>
        /// Builds the data sample.
        /// </summary>
        public DataSample<TValue> Build()
            => new DataSample<TValue>(this.time, this.value, this.isMissing, this.isValid, this.isIgnored, this.status, this.quality, this.updatedTime ?? DateTimeHelper.UtcNowPrecise, new Dictionary<string, string>(this.tags));

        /// <summary>
        /// Builds the data sample.
        /// </summary>
        public static implicit operator DataSample<TValue>(DataSampleBuilder<TValue> builder) => builder?.Build();
    }
}
