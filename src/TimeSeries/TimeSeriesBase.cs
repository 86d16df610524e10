using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A time series: data samples of a quantity, filled by a source.
    /// </summary>
    public abstract class TimeSeriesBase : EntityBase
    {
        private ITimeSeriesSource source;

        /// <summary>
        /// Gets or sets the source of the series; setting it attaches the source to this series.
        /// </summary>
        public ITimeSeriesSource Source
        {
            get => this.source;
            set
            {
                this.source = value;
                value?.AttachTo(this);
            }
        }

        /// <summary>
        /// Gets or sets the quantity of the series.
        /// </summary>
        public Quantity Quantity { get; set; }

        /// <summary>
        /// Gets or sets whether the series is disabled.
        /// </summary>
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Gets the time of the latest stored data sample, or null when there is none.
        /// </summary>
        public abstract DateTime? LastDataSampleTime { get; }

        /// <summary>
        /// Deletes the data samples from the start to the end of <paramref name="criteria"/>, both included.
        /// </summary>
        public abstract void DeleteDataSamples(DataSamplesDeletionCriteria criteria);
    }

    /// <summary>
    /// A time series of <typeparamref name="TValue"/> values, one data sample per time, held in time order.
    /// </summary>
    /// <typeparam name="TValue">Type of the values.</typeparam>
    public abstract class TimeSeriesBase<TValue> : TimeSeriesBase
    {
        private readonly SortedList<DateTime, DataSample<TValue>> dataSamples = new SortedList<DateTime, DataSample<TValue>>();

        /// <inheritdoc />
        public override DateTime? LastDataSampleTime
        {
            get
            {
                lock (this.dataSamples)
                {
                    return this.dataSamples.Count == 0 ? null : this.dataSamples.Keys[this.dataSamples.Count - 1];
                }
            }
        }

        /// <summary>
        /// Stores <paramref name="dataSamples"/>; a data sample at a time already held replaces it.
        /// </summary>
        public Task SaveDataSamplesAsync(IEnumerable<DataSample<TValue>> dataSamples)
        {
            ValidationHelper.IsNotNull(dataSamples, nameof(dataSamples));

            lock (this.dataSamples)
            {
                foreach (var dataSample in dataSamples)
                {
                    this.dataSamples[dataSample.Time] = dataSample;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the data sample in force at the time of <paramref name="query"/>: the latest at or before it, or null.
        /// </summary>
        public Task<DataSample<TValue>> GetDataSampleAsync(InstantTimeSeriesQuery query)
        {
            ValidationHelper.IsNotNull(query, nameof(query));

            lock (this.dataSamples)
            {
                return Task.FromResult(this.dataSamples.Values.LastOrDefault(dataSample => dataSample.Time <= query.Time));
            }
        }

        /// <summary>
        /// Gets the data samples from the start to the end of <paramref name="query"/>, both included.
        /// </summary>
        public Task<IReadOnlyList<DataSample<TValue>>> GetDataSamplesAsync(IntervalTimeSeriesQuery query)
        {
            ValidationHelper.IsNotNull(query, nameof(query));

            lock (this.dataSamples)
            {
                return Task.FromResult<IReadOnlyList<DataSample<TValue>>>(this.dataSamples.Values.Where(dataSample => dataSample.Time >= query.Start && dataSample.Time <= query.End).ToList());
            }
        }

        /// <inheritdoc />
        public override void DeleteDataSamples(DataSamplesDeletionCriteria criteria)
        {
            ValidationHelper.IsNotNull(criteria, nameof(criteria));

            lock (this.dataSamples)
            {
                foreach (var time in this.dataSamples.Keys.Where(time => time >= criteria.Start && time <= criteria.End).ToList())
                {
                    this.dataSamples.Remove(time);
                }
            }
        }
    }

    /// <summary>
    /// A time series of numbers.
    /// </summary>
    public class ScalarTimeSeries : TimeSeriesBase<double>
    {
    }

    /// <summary>
    /// Which data samples of a series to delete: from <see cref="Start"/> to <see cref="End"/>, both included.
    /// </summary>
    public sealed class DataSamplesDeletionCriteria
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSamplesDeletionCriteria"/> class.
        /// </summary>
        public DataSamplesDeletionCriteria(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Gets the start.
        /// </summary>
        public DateTime Start { get; }

        /// <summary>
        /// Gets the end.
        /// </summary>
        public DateTime End { get; }
    }

    /// <summary>
    /// A query of the data sample in force at an instant.
    /// </summary>
    public sealed class InstantTimeSeriesQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstantTimeSeriesQuery"/> class.
        /// </summary>
        public InstantTimeSeriesQuery(DateTime time)
        {
            this.Time = time;
        }

        /// <summary>
        /// Gets the instant.
        /// </summary>
        public DateTime Time { get; }
    }

    /// <summary>
    /// A query of the data samples from <see cref="Start"/> to <see cref="End"/>, both included.
    /// </summary>
    public sealed class IntervalTimeSeriesQuery
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalTimeSeriesQuery"/> class.
        /// </summary>
        public IntervalTimeSeriesQuery(DateTime start, DateTime end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Gets the start.
        /// </summary>
        public DateTime Start { get; }

        /// <summary>
        /// Gets the end.
        /// </summary>
        public DateTime End { get; }
    }
}
