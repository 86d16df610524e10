using System;
using System.Reflection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// A text given as it is or read from a resource class in the current UI culture.
    /// </summary>
    public sealed class LocalizableString
    {
        private readonly Func<string> text;

        private LocalizableString(Func<string> text)
        {
            this.text = text;
        }

        /// <summary>
        /// Creates a text read from the static property <paramref name="name"/> of the resource class <paramref name="resourceType"/>.
        /// </summary>
        public static LocalizableString FromResource(Type resourceType, string name)
        {
            ValidationHelper.IsNotNull(resourceType, nameof(resourceType));
            ValidationHelper.IsNotNullOrWhiteSpace(name, nameof(name));

            var property = resourceType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentOutOfRangeException(nameof(name));

            return new LocalizableString(() => (string)property.GetValue(null));
        }

        /// <summary>
        /// Creates a text given as it is.
        /// </summary>
        public static LocalizableString FromString(string value) => new LocalizableString(() => value);

        /// <summary>
        /// Converts to the text in the current UI culture.
        /// </summary>
        public static explicit operator string(LocalizableString value) => value?.ToString();

        /// <summary>
        /// Gets the text in the current UI culture.
        /// </summary>
        public override string ToString() => this.text();
    }
}
