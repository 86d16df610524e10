using System;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// Represents a time series source that is associated with a data connector.
    /// </summary>
    public interface IDataConnectorTimeSeriesSource : ITimeSeriesSource
    {
        /// <summary>
        /// Gets the data connector to which this time series source is linked.
        /// </summary>
        DataConnector DataConnector { get; }

        /// <summary>
        /// Gets the value of the last received measurement timestamp.
        /// </summary>
        DateTime? TimeOfLastReceivedValue { get; }

        /// <summary>
        /// Gets the unit of the acquired data.
        /// </summary>
        Unit DataUnit { get; }

        /// <summary>
        /// Gets the scale factor that is applied to the acquired data.
        /// </summary>
        double DataScale { get; }

        /// <summary>
        /// Gets the data offset that is applied to the acquired data.
        /// </summary>
        double DataOffset { get; }

        /// <summary>
        /// Gets the time offset that is applied to the acquired data.
        /// </summary>
        TimeSpan? TimeOffset { get; }

    }
}
