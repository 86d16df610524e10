using System.Collections.Generic;
using System.Linq;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// The source that fills a time series.
    /// </summary>
    public interface ITimeSeriesSource
    {
        /// <summary>
        /// Gets the series the source is attached to.
        /// </summary>
        TimeSeriesBase TimeSeries { get; }

        /// <summary>
        /// Attaches the source to <paramref name="timeSeries"/>.
        /// </summary>
        internal void AttachTo(TimeSeriesBase timeSeries);

        /// <summary>
        /// Stores <paramref name="dataSamples"/> into the series of the source.
        /// </summary>
        internal void SaveDataSamplesInternal(IReadOnlyList<DataSample> dataSamples);
    }

    /// <summary>
    /// Base class of the sources of time series of <typeparamref name="TValue"/> values.
    /// </summary>
    /// <typeparam name="TValue">Type of the values.</typeparam>
    public abstract class TimeSeriesSource<TValue> : ITimeSeriesSource
    {
        /// <inheritdoc />
        public TimeSeriesBase TimeSeries { get; private set; }

        /// <summary>
        /// Validates the source.
        /// </summary>
        public virtual void Validate(IObjectValidationContext context)
        {
            ValidationHelper.IsNotNull(context, nameof(context));
        }

        /// <summary>
        /// Validates the source in a configuration version.
        /// </summary>
        public virtual void Validate(IConfigurationVersionObjectValidationContext context)
        {
            ValidationHelper.IsNotNull(context, nameof(context));
        }

        void ITimeSeriesSource.AttachTo(TimeSeriesBase timeSeries) => this.TimeSeries = timeSeries;

        void ITimeSeriesSource.SaveDataSamplesInternal(IReadOnlyList<DataSample> dataSamples)
            => AsyncHelper.RunSynchronously(() => ((TimeSeriesBase<TValue>)this.TimeSeries).SaveDataSamplesAsync(dataSamples.Cast<DataSample<TValue>>().ToList()));
    }
}
