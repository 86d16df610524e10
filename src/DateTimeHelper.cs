using System;
using System.Globalization;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Clock readings and second rounding of times and time spans.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// Gets the current UTC time with its full precision.
        /// </summary>
        public static DateTime UtcNowPrecise => DateTime.UtcNow;

        /// <summary>
        /// Gets the current UTC time without its fraction of a second.
        /// </summary>
        public static DateTime UtcNowInSeconds
        {
            get
            {
                var now = DateTime.UtcNow;
                return now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            }
        }

        /// <summary>
        /// Rounds <paramref name="value"/> to the nearest second, keeping its kind.
        /// </summary>
        public static DateTime RoundToSeconds(this DateTime value) => new DateTime(RoundToSeconds(value.Ticks), value.Kind);

        /// <summary>
        /// Rounds <paramref name="value"/> to the nearest second.
        /// </summary>
        public static TimeSpan RoundToSeconds(this TimeSpan value) => new TimeSpan(RoundToSeconds(value.Ticks));

        /// <summary>
        /// Formats <paramref name="value"/> in ISO 8601, with a Z suffix when it is expressed in UTC.
        /// </summary>
        public static string ToStringIso8601Format(DateTime value) => value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ssK", CultureInfo.InvariantCulture);

        private static long RoundToSeconds(long ticks) => (long)Math.Round((decimal)ticks / TimeSpan.TicksPerSecond, MidpointRounding.AwayFromZero) * TimeSpan.TicksPerSecond;
    }
}
