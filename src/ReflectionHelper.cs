using System;
using System.Linq.Expressions;
using System.Reflection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Finds members from expressions.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Gets the property that <paramref name="expression"/> reads, such as <c>s =&gt; s.Name</c>.
        /// </summary>
        public static PropertyInfo GetProperty<T>(Expression<Func<T, object>> expression)
        {
            ValidationHelper.IsNotNull(expression, nameof(expression));

            var body = expression.Body is UnaryExpression { NodeType: ExpressionType.Convert } conversion ? conversion.Operand : expression.Body;

            return (body as MemberExpression)?.Member as PropertyInfo ?? throw new ArgumentException(null, nameof(expression));
        }
    }
}
