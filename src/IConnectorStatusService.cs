using System;
using System.Threading.Tasks;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Provides methods for retrieving and updating the status of data connectors.
    /// </summary>
    public interface IConnectorStatusService
    {
        /// <summary>
        /// Gets the status of the specified data connector.
        /// </summary>
        /// <param name="connectorId">The unique identifier of the data connector.</param>
        /// <returns>The current status of the connector.</returns>
        Task<ConnectorStatus> GetConnectorStatusAsync(Guid connectorId);

        /// <summary>
        /// Sets the status of the specified data connector.
        /// </summary>
        /// <param name="connectorId">The unique identifier of the data connector.</param>
        /// <param name="status">The status to set.</param>
        Task SetConnectorStatusAsync(Guid connectorId, ConnectorStatus status);
    }
}
