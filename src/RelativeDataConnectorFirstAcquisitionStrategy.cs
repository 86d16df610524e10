/*
 * Relative first-acquisition strategy: the start is the end time minus a set span. The constructor
 * seeds TimeSpan from the global connectors configuration, so that section must be readable when
 * an instance is created; the value can then be overwritten. Its attributes mark the span as
 * serialized, persisted, and required to be positive and not zero.
 */
using System;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
#pragma warning disable CA1416
namespace FendaVia.Em2s
{
    [DataContract(Name ="RelativeDataConnectorFirstAcquisitionStrategy", Namespace = StandardNamespaces.Em2SDataContractsNamespace)]
	[LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.RelativeDataConnectorFirstAcquisitionStrategy))]
    public class RelativeDataConnectorFirstAcquisitionStrategy : DataConnectorFirstAcquisitionStrategyBase
    {
        public RelativeDataConnectorFirstAcquisitionStrategy()
        {
            TimeSpan = ConnectorsSection.Current.GlobalDataConnectorsSettings.DefaultFirstAcquisitionStrategy.Relative.TimeSpan;
        }
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.RelativeDataConnectorFirstAcquisitionStrategyTimeSpan))]
        [PositiveTimeSpan(AllowZero = false)]
        public TimeSpan TimeSpan
        {
            get;
            set;
        }
        public override DateTime GetStartTime(DateTime endTime)
        {
            ValidationHelper.IsUtcDateTime(endTime, "endTime");
            ValidationHelper.HasNoMillisecond(endTime, "endTime");
            // For example, an end of 10:00:00 with a one-hour span gives 09:00:00. Going below
            // DateTime.MinValue throws ArgumentOutOfRangeException.
            return endTime - TimeSpan;
        }
    }
}
