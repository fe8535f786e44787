using System;
using System.Linq.Expressions;

namespace CyveZo.App.Common
{
    public static class PropertyUtility
    {
        /// <summary>
        /// The name of the property the expression reads, e.g. () => item.Name gives "Name".
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression does not read a property", nameof(property));
        }
    }
}
