using System.Runtime.Serialization;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Source of a series that no data connector fills, such as the execution fault series of a connector.
    /// </summary>
    [DataContract(Name = "NoneDataConnectorSource", Namespace = Constants.Core10Namespace)]
    public sealed class NoneDataConnectorSource : TimeSeriesDataConnectorSource<double>
    {
        /// <inheritdoc />
        protected override DataConnector DataConnectorCore => null;
    }
}
