using System;
using System.Collections.ObjectModel;
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents the context for a data connector data acquisition.
    /// </summary>
    public interface IDataConnectorAcquisitionContext : IAcquisitionContextBase, IServiceProvider
    {
        /// <summary>
        /// Gets the sources to import.
        /// </summary>
        ReadOnlyCollection<DataConnectorAcquisitionContextTimeSeries> Sources { get; }

        /// <summary>
        /// Reports an error that occurred while processing the specified time series data.
        /// </summary>
        /// <param name="timeSeries">The time series data for which the error occurred. Cannot be null.</param>
        /// <param name="exception">The exception that represents the error encountered while processing the specified time series data. Cannot be null.</param>
        void ReportError(TimeSeries.TimeSeriesBase timeSeries, Exception exception);
    }
}
