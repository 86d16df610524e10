/*
 * Configuration element that chooses and builds the first acquisition strategy. The type
 * attribute, converted from a type name, decides which strategy is built. The nested absolute and
 * relative elements hold each strategy's own setting. Get builds a strategy object from the
 * matching element.
 */
using System;
using System.ComponentModel;
using System.Configuration;
namespace FendaVia.Em2s
{
    public sealed class DataConnectorFirstAcquisitionStrategyElement : ConfigurationElement
    {
        private const string AbsoluteDataConnectorFirstAcquisitionStrategyName = "absolute";
        private const string RelativeDataConnectorFirstAcquisitionStrategyName = "relative";
        private const string TypeName = "type";
        public DataConnectorFirstAcquisitionStrategyElement()
        {
            // Absolute stays the default until configuration sets the type attribute.
            Type = typeof(AbsoluteDataConnectorFirstAcquisitionStrategy);
        }
        [ConfigurationProperty(TypeName)]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get
            {
                return (Type)this[TypeName];
            }
            set
            {
                this[TypeName] = value;
            }
        }
        [ConfigurationProperty(AbsoluteDataConnectorFirstAcquisitionStrategyName)]
        public AbsoluteDataConnectorFirstAcquisitionStrategyElement Absolute => (AbsoluteDataConnectorFirstAcquisitionStrategyElement)this[AbsoluteDataConnectorFirstAcquisitionStrategyName];
        [ConfigurationProperty(RelativeDataConnectorFirstAcquisitionStrategyName)]
        public RelativeDataConnectorFirstAcquisitionStrategyElement Relative => (RelativeDataConnectorFirstAcquisitionStrategyElement)this[RelativeDataConnectorFirstAcquisitionStrategyName];
        public DataConnectorFirstAcquisitionStrategyBase Get()
        {
            // Any other type, including one unrelated to these strategies, falls through to the
            // relative branch.
            if (Type == typeof(AbsoluteDataConnectorFirstAcquisitionStrategy))
            {
                return new AbsoluteDataConnectorFirstAcquisitionStrategy
                {
                    StartTime = Absolute.StartTime
                };
            }
            // The relative strategy's constructor first reads the global configured span, and the
            // initializer then replaces it with this element's value.
            return new RelativeDataConnectorFirstAcquisitionStrategy
            {
                TimeSpan = Relative.TimeSpan
            };
        }
        /// <summary>
        /// Returning false lets code change Type and the nested elements after the configuration
        /// has been loaded.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
