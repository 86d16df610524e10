using System.Threading.Tasks;

namespace FendaVia.Em2s;

/// <summary>
/// Extensions of <see cref="IConnectorStatusService"/>interface.
/// </summary>
public static class ConnectorStatusServiceExtensions
{
    /// <summary>
    /// Gets the status of the connector.
    /// </summary>
    /// <param name="connectorStatusService">The connector status service.</param>
    /// <param name="connector">The connector.</param>
    /// <returns>The status.</returns>
    public static Task<ConnectorStatus> GetConnectorStatusAsync(this IConnectorStatusService connectorStatusService, Connector connector)
        => connectorStatusService.GetConnectorStatusAsync(connector.Id);

    /// <summary>
    /// Sets the status of the connector.
    /// </summary>
    /// <param name="connectorStatusService">The connector status service.</param>
    /// <param name="connector">The connector.</param>
    /// <param name="status">The status.</param>
    /// <returns>The status.</returns>
    public static Task SetConnectorStatusAsync(this IConnectorStatusService connectorStatusService, Connector connector, ConnectorStatus status)
        => connectorStatusService.SetConnectorStatusAsync(connector.Id, status);
}
