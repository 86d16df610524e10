using System.ComponentModel;
using System.Reflection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Reads attributes of members.
    /// </summary>
    public static class AttributeHelper
    {
        /// <summary>
        /// Gets the localized display name of <paramref name="property"/>, or its name when it has none.
        /// </summary>
        public static string GetDisplayName(PropertyInfo property)
        {
            ValidationHelper.IsNotNull(property, nameof(property));

            return property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.Name;
        }
    }
}
