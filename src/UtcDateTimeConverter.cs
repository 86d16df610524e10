/*
 * Converts text to a UTC DateTime and a DateTime to ISO 8601 text, for callers that use
 * TypeConverter. Strings are parsed in the invariant culture, DateTime values are turned to UTC
 * before formatting, and any other type goes to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Converts between ISO 8601 text, such as <c>0001-01-01T00:00:00Z</c>, and a <see cref="DateTime"/> expressed in UTC.
    /// </summary>
    public sealed class UtcDateTimeConverter : TypeConverter
    {
        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Text without an offset is taken as UTC, and text with one is shifted to UTC with
                // Kind Utc; for example 02:00+02:00 becomes 00:00.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is DateTime time)
            {
                // ToUniversalTime treats Local and Unspecified values as local time and shifts
                // them, while Utc values pass unchanged.
                return DateTimeHelper.ToStringIso8601Format(time.ToUniversalTime());
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
