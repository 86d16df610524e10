using System;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Gives an enumeration member a display name read from a resource class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class LocalizableEnumMemberDisplayNameAttribute : Attribute
    {
        private readonly LocalizableString displayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizableEnumMemberDisplayNameAttribute"/> class.
        /// </summary>
        /// <param name="resourceType">The resource class.</param>
        /// <param name="resourceName">The name of the resource that holds the display name.</param>
        public LocalizableEnumMemberDisplayNameAttribute(Type resourceType, string resourceName)
        {
            this.displayName = LocalizableString.FromResource(resourceType, resourceName);
        }

        /// <summary>
        /// Gets the display name in the current UI culture.
        /// </summary>
        public string DisplayName => (string)this.displayName;
    }
}
