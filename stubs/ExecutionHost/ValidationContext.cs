// Stand-in for the program outside the library: the validation context its configurator hands to entities.
using System.Linq.Expressions;

namespace FendaVia.Em2s.ExecutionHost;

/// <summary>
/// Collects the validation errors and warnings of an object.
/// </summary>
public sealed class ValidationContext : IObjectValidationContext, IConfigurationVersionObjectValidationContext
{
    /// <summary>
    /// Gets the errors and warnings, in the order they were added.
    /// </summary>
    public List<ObjectValidationError> Errors { get; } = [];

    /// <inheritdoc />
    public void AddPropertyWarning<TProperty>(Expression<Func<TProperty>> property, string format, params object[] args)
    {
        var propertyName = ((MemberExpression)property.Body).Member.Name;
        this.Errors.Add(new PropertyObjectValidationError(ObjectValidationErrorType.Warning, StringHelper.FormatCurrentCulture(format, args), propertyName));
    }

    /// <inheritdoc />
    public void AddError(ObjectValidationError error) => this.Errors.Add(error);
}
