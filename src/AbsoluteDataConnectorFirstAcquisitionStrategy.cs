using System.ComponentModel;
using System.Configuration;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Represents the absolute acquisition strategy for the first acquisition.
    /// </summary>
    [DataContract(Name = "AbsoluteDataConnectorFirstAcquisitionStrategy",
        Namespace = "http://schemas.fendavia.com/em2s/1.0.0")]
    [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.AbsoluteDataConnectorFirstAcquisitionStrategy))]
    public sealed class AbsoluteDataConnectorFirstAcquisitionStrategy : DataConnectorFirstAcquisitionStrategyBase
    {
        /// <summary>
        /// Always UTC with no milliseconds, enforced by the setter.
        /// </summary>
        private DateTime startTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbsoluteDataConnectorFirstAcquisitionStrategy"/> class.
        /// </summary>
        public AbsoluteDataConnectorFirstAcquisitionStrategy() =>
            StartTime = ConnectorsSection.Current.GlobalDataConnectorsSettings.DefaultFirstAcquisitionStrategy.Absolute.StartTime;

        /// <summary>
        /// Gets or sets the absolute start time.
        /// </summary>
        [LocalizableDisplayName(typeof(ConnectorsUIResources),
            nameof(ConnectorsUIResources.AbsoluteDataConnectorFirstAcquisitionStrategyStartTime))]
        [DataMember]
        [ConfigurationPersistable]
        public DateTime StartTime
        {
            get => this.startTime;
            set
            {
                // These checks run before assignment, so an invalid value leaves the previous
                // start time unchanged.
                ValidationHelper.IsUtcDateTime(value, nameof(value));
                ValidationHelper.HasNoMillisecond(value, nameof(value));
                this.startTime = value;
            }
        }

        /// <summary>
        /// Gets the acquisition start time.
        /// </summary>
        /// <param name="endTime">The acquisition end time.</param>
        /// <returns>The acquisition start time.</returns>
        public override DateTime GetStartTime(DateTime endTime)
        {
            // The end time is validated although the result ignores it, so callers get the same
            // preconditions as other strategies.
            ValidationHelper.IsUtcDateTime(endTime, nameof(endTime));
            ValidationHelper.HasNoMillisecond(endTime, nameof(endTime));

            // Always the configured absolute time, whatever the end time; for example an end time
            // of 2024-05-01 still gives the configured start.
            return StartTime;
        }
    }

    public class AbsoluteDataConnectorFirstAcquisitionStrategyElement : ConfigurationElement
    {
        /// <summary>
        /// The default is the minimum UTC date, meaning an acquisition from the earliest
        /// representable time unless configured otherwise.
        /// </summary>
        private const string AbsoluteFirstAcquisitionStartTimeDefaultValue = "0001-01-01T00:00:00Z";
        private const string StartTimeAttributeName = "startTime";

        /// <summary>
        /// Gets or sets the absolute start time.
        /// </summary>
        [ConfigurationProperty(StartTimeAttributeName, DefaultValue = AbsoluteFirstAcquisitionStartTimeDefaultValue,
            IsRequired = true)]
        [TypeConverter(typeof(UtcDateTimeConverter))]
        public DateTime StartTime
        {
            get => (DateTime)this[StartTimeAttributeName];
            set
            {
                // Unlike the strategy property, milliseconds are not rejected here.
                ValidationHelper.IsUtcDateTime(value, nameof(value));
                this[StartTimeAttributeName] = value;
            }
        }

        /// <inheritdoc />
        public override bool IsReadOnly() => false;
    }
}
