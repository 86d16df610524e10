using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using FendaVia.Em2s.Collections;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s {
    /// <summary>
    /// Represents a set of acquired <see cref="DataSample"/>.
    /// </summary>
    public abstract class DataConnectorAcquiredDataSamples : IReadOnlyList<DataConnectorAcquiredDataSample> {
        #region private fields
        /// <summary>
        /// Held as an array copy of the input, so the indexer setter replaces slots but the count
        /// never changes.
        /// </summary>
        private readonly IList<DataConnectorAcquiredDataSample> dataSamples;
        private readonly TimeSeriesBase timeSeries;
        #endregion

        #region constructors
        /// <summary>
        /// Every sample set belongs to one time series whose source is a data connector source; an
        /// empty list is rejected.
        /// </summary>
        internal DataConnectorAcquiredDataSamples(TimeSeriesBase timeSeries, IReadOnlyList<DataConnectorAcquiredDataSample> dataSamples) {
            ValidationHelper.IsNotNull(timeSeries);
            // The Source property casts to this interface, so this check keeps that cast from
            // failing.
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is IDataConnectorTimeSeriesSource);
            ValidationHelper.IsGreaterThan(dataSamples.Count, 0);
            ValidationHelper.AllItemsAreNotNull(dataSamples);
            
            this.timeSeries = timeSeries;

            // Copied so later changes to the caller's list do not affect this set.
            this.dataSamples = dataSamples.ToArray();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets a <see cref="DataConnectorAcquiredDataSamples"/>.
        /// </summary>
        /// <typeparam name="TValue">Type of value of <see cref="DataSample{TValue}"/>.</typeparam>
        /// <param name="timeSeries"><see cref="TimeSeriesBase{TValue}"/>.</param>
        /// <param name="dataSamples">An array of <see cref="DataConnectorAcquiredDataSample"/>.</param>
        /// <returns>A new instance of the <see cref="DataConnectorAcquiredDataSamples"/> class.</returns>
        public static DataConnectorAcquiredDataSamples<TValue> Create<TValue>(TimeSeriesBase<TValue> timeSeries, IReadOnlyList<DataConnectorAcquiredDataSample<TValue>> dataSamples) {
            ValidationHelper.IsNotNull(timeSeries);
            ValidationHelper.AllItemsAreNotNull(dataSamples);

            return new DataConnectorAcquiredDataSamples<TValue>(timeSeries, dataSamples);
        }

        /// <summary>
        /// Returns an <see cref="IEnumerator{T}"/> which can be used to iterate over the <see cref="DataSample"/> <see cref="DataConnectorAcquiredDataSample"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> object that can be used to iterate over the <see cref="DataSample"/> <see cref="DataConnectorAcquiredDataSample"/>.</returns>
        public IEnumerator<DataConnectorAcquiredDataSample> GetEnumerator()
            => dataSamples.GetEnumerator();

        /// <summary>
        /// Returns an <see cref="IEnumerator"/> which can be used to iterate over the <see cref="DataSample"/> <see cref="DataConnectorAcquiredDataSample"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate over the <see cref="DataSample"/> <see cref="DataConnectorAcquiredDataSample"/>.</returns>
        IEnumerator IEnumerable.GetEnumerator()
            => GetEnumerator();
        #endregion

        #region public properties
        /// <summary>
        /// Gets the <see cref="TimeSeriesBase"/>.
        /// </summary>
        public TimeSeriesBase TimeSeries => timeSeries;

        /// <summary>
        /// Gets the <see cref="IDataConnectorTimeSeriesSource"/>.
        /// </summary>
        public IDataConnectorTimeSeriesSource Source => (IDataConnectorTimeSeriesSource)timeSeries.Source;

        /// <summary>
        /// Gets the number of elements in the <see cref="DataConnectorAcquiredDataSamples"/>.
        /// </summary>
        public Int32 Count => dataSamples.Count;

        /// <summary>
        /// Gets the <see cref="DataConnectorAcquiredDataSample"/> at the specified index in the <see cref="DataConnectorAcquiredDataSamples"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="DataConnectorAcquiredDataSample"/> to get.</param>
        /// <returns>The <see cref="DataConnectorAcquiredDataSample"/> at the specified index in the <see cref="DataConnectorAcquiredDataSamples"/>.</returns>
        public DataConnectorAcquiredDataSample this[Int32 index] {
            get => dataSamples[index];
            // The setter accepts any sample type; the typed indexer in the derived class casts on
            // read and throws if a sample of another value type was stored.
            set => dataSamples[index] = value;
        }
        #endregion
    }

    /// <summary>
    /// Typed <see cref="DataConnectorAcquiredDataSamples"/>.
    /// </summary>
    /// <typeparam name="TValue">Type of value of <see cref="DataSample{TValue}"/>.</typeparam>
    public sealed class DataConnectorAcquiredDataSamples<TValue> : DataConnectorAcquiredDataSamples, IReadOnlyList<DataConnectorAcquiredDataSample<TValue>> {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataConnectorAcquiredDataSamples{TValue}"/> class.
        /// </summary>
        /// <param name="timeSeries"><see cref="TimeSeriesBase{TValue}"/>.</param>
        /// <param name="dataSamples">An array of <see cref="DataConnectorAcquiredDataSample{TValue}"/>.</param>
        public DataConnectorAcquiredDataSamples(TimeSeriesBase<TValue> timeSeries, IReadOnlyList<DataConnectorAcquiredDataSample<TValue>> dataSamples) : base(timeSeries, dataSamples) {
            // Stricter than the base check: the source must match TValue so the typed Source cast
            // holds.
            ValidationHelper.IsNotNull(timeSeries);
            ContractReboot.Requires<ArgumentException>(timeSeries.Source is TimeSeriesDataConnectorSource<TValue>);
            ValidationHelper.IsGreaterThan(dataSamples.Count, 0);
            ValidationHelper.AllItemsAreNotNull(dataSamples);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Returns an <see cref="IEnumerator{T}"/> which can be used to iterate over the <see cref="DataSample{TValue}"/> <see cref="DataConnectorAcquiredDataSample{TValue}"/>.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> object that can be used to iterate over the <see cref="DataSample{TValue}"/> <see cref="DataConnectorAcquiredDataSample{TValue}"/>.</returns>
        public new IEnumerator<DataConnectorAcquiredDataSample<TValue>> GetEnumerator()
            => new CastEnumerator<DataConnectorAcquiredDataSample<TValue>>(base.GetEnumerator());
        #endregion

        #region public properties
        /// <summary>
        /// Gets the <see cref="TimeSeriesBase"/>.
        /// </summary>
        public new TimeSeriesBase<TValue> TimeSeries => (TimeSeriesBase<TValue>)base.TimeSeries;

        /// <summary>
        /// Gets the <see cref="IDataConnectorTimeSeriesSource"/>.
        /// </summary>
        public new TimeSeriesDataConnectorSource<TValue> Source => (TimeSeriesDataConnectorSource<TValue>)base.Source;

        /// <summary>
        /// Gets the <see cref="DataConnectorAcquiredDataSample{TValue}"/> at the specified index in the <see cref="DataConnectorAcquiredDataSamples{TValue}"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the <see cref="DataConnectorAcquiredDataSample{TValue}"/> to get.</param>
        /// <returns>The <see cref="DataConnectorAcquiredDataSample{TValue}"/> at the specified index in the <see cref="DataConnectorAcquiredDataSamples{TValue}"/>.</returns>
        public new DataConnectorAcquiredDataSample<TValue> this[Int32 index] => (DataConnectorAcquiredDataSample<TValue>)base[index];
        #endregion
    }
}
