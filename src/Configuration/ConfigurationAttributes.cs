using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FendaVia.Em2s.Configuration
{
    /// <summary>
    /// Marks a property that the configuration saving stores.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationPersistableAttribute : Attribute
    {
    }

    /// <summary>
    /// A display name read from a resource class in the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly LocalizableString displayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizableDisplayNameAttribute"/> class.
        /// </summary>
        /// <param name="resourceType">The resource class.</param>
        /// <param name="resourceName">The name of the resource that holds the display name.</param>
        public LocalizableDisplayNameAttribute(Type resourceType, string resourceName)
        {
            this.displayName = LocalizableString.FromResource(resourceType, resourceName);
        }

        /// <inheritdoc />
        public override string DisplayName => (string)this.displayName;
    }

    /// <summary>
    /// Validates a <see cref="TimeSpan"/> that is not below zero, and above zero unless <see cref="AllowZero"/> is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PositiveTimeSpanAttribute : ValidationAttribute
    {
        /// <summary>
        /// Gets or sets whether zero is valid; true by default.
        /// </summary>
        public bool AllowZero { get; set; } = true;

        /// <inheritdoc />
        public override bool IsValid(object value) => value is not TimeSpan timeSpan || timeSpan > TimeSpan.Zero || (this.AllowZero && timeSpan == TimeSpan.Zero);
    }

    /// <summary>
    /// Hides a class from the configurator form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HideInConfiguratorFormAttribute : Attribute
    {
    }

    /// <summary>
    /// Hides a class from the type selector of the configurator hierarchy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HideInConfiguratorHierarchyTypeSelectorAttribute : Attribute
    {
    }

    /// <summary>
    /// Namespaces of the data contracts.
    /// </summary>
    public static class StandardNamespaces
    {
        /// <summary>
        /// Namespace of the data contracts of the system.
        /// </summary>
        public const string Em2SDataContractsNamespace = "http://schemas.fendavia.com/em2s/1.0.0";
    }
}
