using System;
using System.Linq.Expressions;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Severity of a validation error.
    /// </summary>
    public enum ObjectValidationErrorType
    {
        /// <summary>
        /// An error.
        /// </summary>
        Error,

        /// <summary>
        /// A warning.
        /// </summary>
        Warning,
    }

    /// <summary>
    /// A validation error of an object.
    /// </summary>
    public class ObjectValidationError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectValidationError"/> class.
        /// </summary>
        public ObjectValidationError(ObjectValidationErrorType type, string message)
        {
            this.Type = type;
            this.Message = message;
        }

        /// <summary>
        /// Gets the severity.
        /// </summary>
        public ObjectValidationErrorType Type { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get; }
    }

    /// <summary>
    /// A validation error of a property of an object.
    /// </summary>
    public class PropertyObjectValidationError : ObjectValidationError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyObjectValidationError"/> class.
        /// </summary>
        public PropertyObjectValidationError(ObjectValidationErrorType type, string message, string propertyName)
            : base(type, message)
        {
            this.PropertyName = propertyName;
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string PropertyName { get; }
    }

    /// <summary>
    /// Collects the validation results of an object; handed in by the configuring program.
    /// </summary>
    public interface IObjectValidationContext
    {
        /// <summary>
        /// Adds a warning on the property that <paramref name="property"/> reads.
        /// </summary>
        void AddPropertyWarning<TProperty>(Expression<Func<TProperty>> property, string format, params object[] args);
    }

    /// <summary>
    /// Collects the validation results of an object in a configuration version; handed in by the configuring program.
    /// </summary>
    public interface IConfigurationVersionObjectValidationContext
    {
        /// <summary>
        /// Adds an error.
        /// </summary>
        void AddError(ObjectValidationError error);
    }
}
