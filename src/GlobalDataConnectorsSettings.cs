using System;
using System.Configuration;
namespace FendaVia.Em2s
{
    /// <summary>
    /// Connector-wide defaults read from the configuration file.
    /// </summary>
    public sealed class GlobalDataConnectorsSettings : ConfigurationElement
    {
        private const string DefaultWarningPeriodMissingDataAttributeName = "defaultWarningPeriodMissingData";
        private const string DefaultFirstAcquisitionStrategyAttributeName = "defaultFirstAcquisitionStrategy";
        ///<summary>
        ///Default first acquisition strategy used if the DataConnector doens't have a first acquisition strategy or in the dataconnectoroptions.
        ///</summary>
        [ConfigurationProperty(DefaultFirstAcquisitionStrategyAttributeName)]
        public DataConnectorFirstAcquisitionStrategyElement DefaultFirstAcquisitionStrategy => (DataConnectorFirstAcquisitionStrategyElement)base[DefaultFirstAcquisitionStrategyAttributeName];
        /// <summary>
        /// Default time period during which no acquired data is reported as an alarm.
        /// </summary>
        [ConfigurationProperty(DefaultWarningPeriodMissingDataAttributeName, IsRequired = false)]
        [TimeSpanValidator(MinValueString = "0.00:00:00")]
        public TimeSpan DefaultWarningPeriodMissingData
        {
            get
            {
                return (TimeSpan)this[DefaultWarningPeriodMissingDataAttributeName];
            }
            set
            {
                this[DefaultWarningPeriodMissingDataAttributeName] = value;
            }
        }
    }
}
