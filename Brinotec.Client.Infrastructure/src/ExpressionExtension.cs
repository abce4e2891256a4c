/*
 * Extracts the member named by a lambda such as x => x.Name, so callers can get a property's
 * MemberInfo without string literals.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Brinotec.Client.Infrastructure
{
    public static class ExpressionExtension
    {
        public static MemberInfo GetMemberInfo(this Expression expression)
        {
            // Any expression that is not a LambdaExpression throws InvalidCastException here.
            var lambda = (LambdaExpression)expression;

            MemberExpression memberExpression;

            // Covers value-type members boxed to object, where the body is Convert(x.Age) rather
            // than x.Age. A body that is neither form throws InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            return memberExpression.Member;
        }
    }
}
