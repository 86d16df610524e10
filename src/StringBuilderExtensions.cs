using System.Globalization;
using System.Text;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Extensions of <see cref="StringBuilder"/>.
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends <paramref name="format"/> formatted with <paramref name="args"/> in the current culture, then a line end.
        /// </summary>
        public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args) => builder.AppendFormat(CultureInfo.CurrentCulture, format, args).AppendLine();
    }
}
