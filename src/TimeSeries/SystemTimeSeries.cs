/*
 * Scalar time series type with no members of its own; its attributes register it as a data
 * contract and hide it from the configurator's form and type selector.
 */
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
namespace FendaVia.Em2s.TimeSeries
{
    [DataContract(Name = "SystemTimeSeries", Namespace = StandardNamespaces.Em2SDataContractsNamespace)]
    [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.SystemTimeSeries))]
    [HideInConfiguratorForm]
    [HideInConfiguratorHierarchyTypeSelector]
    public class SystemTimeSeries : ScalarTimeSeries
    {
        public SystemTimeSeries()
        {
        }
    }
}
