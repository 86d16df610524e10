using System.Runtime.Serialization;
using FendaVia.Em2s.Alarms;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents a connector fault alarm configuration.
    /// </summary>
    [DataContract(Name = "ConnectorFaultAlarms",
        Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
    [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.ConnectorFaultAlarms))]
    public class ConnectorFaultAlarms : EntityBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether to enable alarm generation.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.EnableAlarmGeneration))]
        [DataMember]
        [ConfigurationPersistable]
        public bool EnableAlarmGeneration { get; set; }

        /// <summary>
        /// Gets or sets the acquisition fault alarm generation delay.
        /// <para>If the acquisition fault is resolved before the end of the delay, then no alarm will be generated.</para>
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.AlarmGenerationDelay))]
        [DataMember]
        [ConfigurationPersistable]
        public TimeSpan AlarmGenerationDelay { get; set; }

        /// <summary>
        /// Gets or sets the acquisition fault alarm level.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.AlarmLevel))]
        [DataMember]
        [ConfigurationPersistable]
        public AlarmLevel AlarmLevel { get; set; }

        /// <summary>
        /// Gets or sets the acquisition fault alarm list group name.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.AlarmGroup))]
        [DataMember]
        [ConfigurationPersistable]
        public string? AlarmGroup { get; set; }
    }
}
