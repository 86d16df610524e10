using System.Globalization;

namespace FendaVia.Em2s
{
    /// <summary>
    /// String formatting.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Formats <paramref name="format"/> with <paramref name="args"/> in the current culture.
        /// </summary>
        public static string FormatCurrentCulture(string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);
    }
}
