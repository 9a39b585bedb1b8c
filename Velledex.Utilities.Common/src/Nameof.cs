using System;
using System.Linq.Expressions;

namespace Velledex.Utilities.Common
{
    /// <summary>
    /// Names of members taken from expressions, e.g. <c>Nameof.Property(() => IsEnabled)</c>.
    /// </summary>
    public static class Nameof
    {
        /// <summary>
        /// The name of the property (or field) the expression reads.
        /// </summary>
        public static string Property<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression does not read a property.", nameof(property));
        }
    }
}
