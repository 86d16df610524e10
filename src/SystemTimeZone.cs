using System;

namespace FendaVia.Em2s
{
    /// <summary>
    /// A time zone of the system.
    /// </summary>
    public sealed class SystemTimeZone : EntityBase
    {
        private readonly TimeZoneInfo timeZone;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemTimeZone"/> class.
        /// </summary>
        /// <param name="timeZone">The time zone.</param>
        public SystemTimeZone(TimeZoneInfo timeZone)
            : base(timeZone?.Id)
        {
            ValidationHelper.IsNotNull(timeZone, nameof(timeZone));

            this.timeZone = timeZone;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemTimeZone"/> class.
        /// </summary>
        /// <param name="timeZoneId">The identifier of the time zone.</param>
        public SystemTimeZone(string timeZoneId)
            : this(TimeZoneInfo.FindSystemTimeZoneById(timeZoneId))
        {
        }

        /// <summary>
        /// Converts a time of this zone to UTC.
        /// </summary>
        /// <param name="localTime">A time of this zone.</param>
        /// <returns>The UTC instant, or null when the time does not exist in this zone.</returns>
        public DateTime? ConvertTimeToUtc(DateTime localTime)
        {
            var time = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);

            if (this.timeZone.IsInvalidTime(time))
            {
                return null;
            }

            return TimeZoneInfo.ConvertTimeToUtc(time, this.timeZone);
        }
    }
}
