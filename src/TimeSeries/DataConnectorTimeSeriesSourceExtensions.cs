/*
 * Extension methods that derive acquisition timing from a data connector source.
 * GetAcquisitionStartTime asks the connector's first-acquisition strategy for a start time and
 * uses the later of that start and one second after the last received value.
 * GetAcquisitionInformation returns null for a series without a connector source or connector.
 * Otherwise it measures how long ago the last value arrived compared with the query time.
 */
using System;
using FendaVia.Em2s.TimeSeries;
namespace FendaVia.Em2s.TimeSeries
{
    public static class DataConnectorTimeSeriesSourceExtensions
	{
	    public static DateTime GetAcquisitionStartTime(this IDataConnectorTimeSeriesSource source, DateTime endTime)
        {
            ValidationHelper.IsUtcDateTime(endTime, "endTime");
            ValidationHelper.HasNoMillisecond(endTime, "endTime");
            // The strategy is always consulted, even when data already exists, and its result acts
            // as a lower bound.
            DateTime startTime = source.DataConnector.FirstAcquisitionStrategy.GetStartTime(endTime);

            if (source.TimeOfLastReceivedValue.HasValue)
            {
                // add a second to avoid re-acquiring the last sample
                DateTime srcTimeOfLastReceivedValue = source.TimeOfLastReceivedValue.Value.AddSeconds(1);

                // For example, a strategy start of 08:00:00 with a last value at 09:30:00 returns
                // 09:30:01, while a last value at 07:00:00 returns 08:00:00.
                if (startTime > srcTimeOfLastReceivedValue)
                {
                    return startTime;
                }

                return srcTimeOfLastReceivedValue;
            }
            
            return startTime;
        }
        public static AcquisitionInformationTimeSeries GetAcquisitionInformation(this TimeSeriesBase timeSeries, AcquisitionInformationQuery query)
        {
            ValidationHelper.IsNotNull(timeSeries, "timeSeries");
            ValidationHelper.IsNotNull(query, "query");
            IDataConnectorTimeSeriesSource source = timeSeries.Source as IDataConnectorTimeSeriesSource;

            if (source == null || source.DataConnector == null)
            {
                return null;
            }

            // The delay stays null when no value has ever been received.
            var delay = default(TimeSpan?);

            if (source.TimeOfLastReceivedValue.HasValue)
            {
                // For example, a current time of 10:00:00 and a last value at 09:58:30 give
                // 00:01:30.
                delay = query.CurrentTime - source.TimeOfLastReceivedValue;

                // A last value later than the query time would give a negative delay, which the
                // constructor rejects, so it is clamped to zero.
                if (delay < TimeSpan.Zero)
                {
                    delay = TimeSpan.Zero;
                }
            }

            return new AcquisitionInformationTimeSeries(source, delay); 
        }
	}
}
