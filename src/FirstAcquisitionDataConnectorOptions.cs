using System;
using System.Text.Json.Serialization;
namespace FendaVia.Em2s
{
    public class FirstAcquisitionDataConnectorOptions
    {
        public DataConnectorFirstAcquisitionStrategyBase GetFirstAcquisitionStrategy()
        {
            if (DefaultAcquisitionStrategy == DataConnectorAcquisitionStrategy.Absolute)
            {
                // A local kind is converted to UTC; an unspecified kind is relabelled as UTC without
                // shifting the clock value.
                DateTime absoluteAcquisitionDate = AbsoluteAcquisitionDate.Kind == DateTimeKind.Local ? AbsoluteAcquisitionDate.ToUniversalTime() : DateTime.SpecifyKind(AbsoluteAcquisitionDate, DateTimeKind.Utc);
                return new AbsoluteDataConnectorFirstAcquisitionStrategy
                {
                    StartTime = absoluteAcquisitionDate.RoundToSeconds()
                };
            }
            return new RelativeDataConnectorFirstAcquisitionStrategy
            {
                TimeSpan = RelativeAcquisitionTimeSpan.RoundToSeconds()
            };
        }

        /// <summary>
        /// The date of acquisition if no date is defined in the options nor in the database and if the DefaultAcquisitionStrategy is set to absoluteAcquisitionDate for
        /// the first data acquisition.
        /// </summary>
        public DateTime AbsoluteAcquisitionDate {
			get;
			set;
        } = DateTimeHelper.UtcNowInSeconds.AddDays(-60);
		/// <summary>
		/// The time span of the acquisition starting from the current date if no date is defined in the options nor in the database and if the DefaultAcquisitionStrategy is
		/// set to a relativeAcquisitionDate the first data acquisition.
		/// </summary>
		public TimeSpan RelativeAcquisitionTimeSpan {
			get;
			set;
        } = TimeSpan.FromDays(60);
		/// <summary>
		/// The acquisition strategy used during the first acquisition.
		/// </summary> 
		/// <remarks>Use a relative date by default.</remarks>
		[JsonConverter(typeof(JsonStringEnumConverter))]
		public DataConnectorAcquisitionStrategy DefaultAcquisitionStrategy {
			get;
			set;
        } = DataConnectorAcquisitionStrategy.Relative;
	}
}
