/*
 * Configuration element holding the span for the relative strategy. The validator rejects negative
 * spans but lets zero through, although the strategy's own attribute disallows zero.
 */
using System;
using System.Configuration;
namespace FendaVia.Em2s
{
    public class RelativeDataConnectorFirstAcquisitionStrategyElement : ConfigurationElement
    {
        private const string TimeSpanAttributeName = "timeSpan";
        public RelativeDataConnectorFirstAcquisitionStrategyElement()
        {
        }
        [ConfigurationProperty(TimeSpanAttributeName)]
        [TimeSpanValidator(MinValueString = "0.00:00:00")]
        public TimeSpan TimeSpan
        {
            get
            {
                return (TimeSpan)this[TimeSpanAttributeName];
            }
            set
            {
                this[TimeSpanAttributeName] = value;
            }
        }
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
