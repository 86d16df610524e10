/*
 * Carries the reference time for acquisition-information queries, which must be UTC with no
 * milliseconds; the delay is measured up to this time.
 */
using System;
namespace FendaVia.Em2s.TimeSeries
{
    public sealed class AcquisitionInformationQuery
	{
        private readonly DateTime currentTime;
        public AcquisitionInformationQuery(DateTime currentTime)
        {
            ValidationHelper.IsUtcDateTime(currentTime, "currentTime");
            ValidationHelper.HasNoMillisecond(currentTime, "currentTime");
            this.currentTime = currentTime;
        }
        public DateTime CurrentTime => currentTime;
	}
}
