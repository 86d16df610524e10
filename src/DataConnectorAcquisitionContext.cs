/*
 * Carries the state of one data connector acquisition run: the fixed list of time series to
 * acquire with their windows, a trace source, and a lock-guarded record of the series that failed.
 * ReportError accepts at most one failure per series, and only for a series listed in Sources. The
 * recorded failures, together with the base class's warnings and errors, are exposed internally so
 * the run's outcome can be collected afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s {
    internal sealed class DataConnectorAcquisitionContext : AcquisitionContextBase, IDataConnectorAcquisitionContext {
        #region Constructors
        internal DataConnectorAcquisitionContext(IExecutionContext executionContext, DataConnectorAcquisitionOptions options, IReadOnlyList<DataConnectorAcquisitionContextTimeSeries> sources, TraceSource traceSource, IProgress progress) : base(executionContext, options, progress) {
            ValidationHelper.IsNotNull(executionContext);
            ValidationHelper.IsNotNull(options);
            ValidationHelper.AllItemsAreNotNull(sources);
            ValidationHelper.IsNotNull(traceSource);
            ValidationHelper.IsNotNull(progress);

            this.sources = sources.ToReadOnlyCollection();
            this.traceSource = traceSource;
            // exceptionsCollection wraps this same list instead of copying it, so Exceptions shows
            // every later ReportError without being rebuilt.
            exceptions = new List<DataConnectorFaultedTimeSeries>();
            exceptionsCollection = new ReadOnlyCollection<DataConnectorFaultedTimeSeries>(exceptions);
        }
        #endregion

        #region Public methods
        public void ReportError(TimeSeriesBase timeSeries, Exception exception) {
            // Locking on the list makes the duplicate check and the Add one step, so two threads
            // cannot both record the same series.
            lock (exceptions) {
                // Matching is by reference, so a second TimeSeriesBase object describing the same
                // series counts as a different one.
                if (exceptions.Any(t => ReferenceEquals(t.TimeSeries, timeSeries)))
                    throw new ArgumentException(ConnectorsResources.DataConnectorAcquisitionContextReportErrorTwice, nameof(timeSeries));

                if (!sources.Any(t => ReferenceEquals(t.TimeSeries, timeSeries)))
                    throw new ArgumentException(ConnectorsResources.DataConnectorAcquisitionContextReportErrorUnknownSource, nameof(timeSeries));

                exceptions.Add(new DataConnectorFaultedTimeSeries(timeSeries, exception));
            }
        }
        #endregion

        #region Private fields
        private readonly ReadOnlyCollection<DataConnectorAcquisitionContextTimeSeries> sources;
        private readonly TraceSource traceSource;
        private readonly IList<DataConnectorFaultedTimeSeries> exceptions;
        private readonly ReadOnlyCollection<DataConnectorFaultedTimeSeries> exceptionsCollection;
        #endregion

        #region Public properties
        public ReadOnlyCollection<DataConnectorAcquisitionContextTimeSeries> Sources => sources;
        #endregion

        #region Internal properties
        internal ReadOnlyCollection<String> Warnings => base.Warnings;
        internal ReadOnlyCollection<String> Errors => base.Errors;
        internal ReadOnlyCollection<DataConnectorFaultedTimeSeries> Exceptions => exceptionsCollection;
        #endregion
    }
}
