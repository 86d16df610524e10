/*
 * Generic base for time series sources fed by a data connector. Subclasses supply the connector
 * through DataConnectorCore, which the explicit interface property exposes. The constructor sets
 * the scale to 1.0 and creates an empty unit reference. The scale, offset, optional time offset
 * and unit reference are serialized and persisted. TimeOfLastReceivedValue reads the attached
 * series' last sample time and needs a series to be attached. One Validate overload warns about a
 * zero scale; the other checks the unit against the series' quantity.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FendaVia.Em2s.Configuration;
namespace FendaVia.Em2s.TimeSeries
{
    [DataContract(Name = "TimeSeriesDataConnectorSource{0}", Namespace = StandardNamespaces.Em2SDataContractsNamespace)]
    public abstract class TimeSeriesDataConnectorSource<TValue> : TimeSeriesSource<TValue>, IDataConnectorTimeSeriesSource, ITimeSeriesSource
    {
        protected TimeSeriesDataConnectorSource()
        {
            Initialize();
        }

        /// <summary>
        /// The unit is held through an entity reference, so both reading and writing go through its
        /// Instance.
        /// </summary>
        public Unit DataUnit
        {
            get
            {
                return DataUnitReference.Instance;
            }
            set
            {
                DataUnitReference.Instance = value;
            }
        }
	    public bool HasUnit
	    {
		    get
		    {
				// This tests the reference's Id, not whether the Instance is loaded.
				if (DataUnitReference.Id != null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
	    }

		/// <summary>
		/// Gets or sets the data scale.
		/// </summary>
		/// <value>The data scale.</value>
		/// <remarks>Use 1.0 to keep the same data scale. Another value will linearly transform the data that is acquired.</remarks>
		[DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataScale))]
        public double DataScale
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the data offset.
		/// </summary>
		/// <value>The data offset.</value>
		/// <remarks>Use 0.0 to keep the same data offset. Another value will add that value to the data that is acquired.</remarks>
		[DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataOffset))]
        public double DataOffset
        {
            get;
            set;
        }
        /// <summary>
        /// Explicit implementation, so the connector is reached through the interface while
        /// subclasses provide it through DataConnectorCore.
        /// </summary>
        DataConnector IDataConnectorTimeSeriesSource.DataConnector
        {
            get
            {
                return DataConnectorCore;
            }
        }

        public DateTime? TimeOfLastReceivedValue
        {
            get
            {
                // A source not attached to a series throws here instead of returning null, and
                // callers such as GetAcquisitionStartTime let the exception pass through.
                if (TimeSeries == null)
                {
                    throw new InvalidOperationException(ConnectorsResources.UnableToRetrieveTimeOfLastReceivedValue);
                }
                return TimeSeries.LastDataSampleTime;
            }
        }

        protected abstract DataConnector DataConnectorCore
        {
            get;
        }

		/// <summary>
		/// Gets or sets an optional timespan offset (delta) that will be added (apply only if defined) to the acquisition time when acquiring data for this time series.
		/// </summary>
		/// <value>The time offset.</value>
		[DataMember]
		[ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.TimeOffset))]
		public TimeSpan? TimeOffset
		{
			get; 
			set;
		}

		[DataMember(Name = "DataUnit")]
		[ConfigurationPersistable]
        [LocalizableDisplayName(typeof(ConnectorsUIResources), nameof(ConnectorsUIResources.DataUnitReference))]
        private EntityReference<Unit> DataUnitReference { get; set; }
        public override void Validate(IObjectValidationContext context)
        {
            base.Validate(context);

            // A zero scale is reported as a property warning on DataScale, named by its localized
            // display name, not as an error.
            if (DataScale == 0)
            {
                context.AddPropertyWarning(() => DataScale, ConnectorsUIResources.DataScaleError, AttributeHelper.GetDisplayName(ReflectionHelper.GetProperty<TimeSeriesDataConnectorSource<TValue>>(s => s.DataScale)));
            }
        }
        public override void Validate(IConfigurationVersionObjectValidationContext context)
        {
            base.Validate(context);

            // The unit checks run only when a data unit is set. A missing quantity or a quantity
            // with no unit is an error, while a dimension different from the quantity's unit is
            // only a warning.
            if (DataUnit != null)
            {
                if (TimeSeries.Quantity == null)
                {
                    context.AddError(new PropertyObjectValidationError(ObjectValidationErrorType.Error, StringHelper.FormatCurrentCulture(ConnectorsUIResources.DataUnitMissing, TimeSeries.Name), "Quantity"));
                }
                else if (TimeSeries.Quantity.Unit == null)
                {
                    context.AddError(new ObjectValidationError(ObjectValidationErrorType.Error, StringHelper.FormatCurrentCulture(ConnectorsUIResources.UnitInQuantityMissing, TimeSeries.Quantity.Name, TimeSeries.Name)));
                }
                else
                {
                    if (TimeSeries.Quantity.Unit.Dimension != DataUnit.Dimension)
                    {
                        context.AddError(new ObjectValidationError(ObjectValidationErrorType.Warning, StringHelper.FormatCurrentCulture(ConnectorsUIResources.DimensionDifferent, DataUnit.Name, TimeSeries.Quantity.Unit.Name, TimeSeries.Quantity.Name)));
                    }
                }
            }
        }
        /// <summary>
        /// Run from the constructor, so DataUnit always has a reference to read through and the
        /// scale starts at 1.0, which keeps values unchanged according to the remarks above.
        /// </summary>
        private void Initialize()
        {
            DataUnitReference = new EntityReference<Unit>();
            DataScale = 1.0;
        }
    }
}
