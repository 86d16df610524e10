/*
 * Abstract strategy that works out the start of a first acquisition from its end time; it is a
 * data contract under the shared namespace.
 */
using System;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
namespace FendaVia.Em2s
{
    [DataContract(Name = "DataConnectorFirstAcquisitionStrategyBase", Namespace = StandardNamespaces.Em2SDataContractsNamespace)]
	public abstract class DataConnectorFirstAcquisitionStrategyBase
	{
        public abstract DateTime GetStartTime(DateTime endTime);
	}
}
