/*
 * Returns the name of the property that a lambda such as () => Title points at.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Brinotec.Client.Infrastructure.Util
{
    public static class PropertyInfoUtil
    {
        public static string GetPropertyName(LambdaExpression lambda)
        {
            MemberExpression memberExpression;
            // A value-type property read as object is wrapped in a Convert node, so its operand is
            // the member access; any other non-member body fails the cast with
            // InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                memberExpression = (MemberExpression)((UnaryExpression)lambda.Body).Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            var propertyInfo = memberExpression.Member as PropertyInfo;

            if (propertyInfo == null)
            {
                throw new ArgumentException("Does not expess a property.", "lambda");
            }

            return propertyInfo.Name;
        }
    }
}
