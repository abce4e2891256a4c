using System;
using System.Linq;
using System.Linq.Expressions;

namespace Brinotec.Client.Infrastructure.Util
{
    /// <summary>
    /// A builder class to handle expressions.
    /// </summary>
    public static class PredicateBuilder
    {
        /// <summary>
        /// Composes an expression that is true.
        /// </summary>
        /// <typeparam name="T">The type of expression.</typeparam>
        /// <returns>Returns an expression that's always true.</returns>
        public static Expression<Func<T, bool>> True<T>()
        {
            // Seed for And chains: True<T>().And(a).And(b) behaves as a && b, and with no terms
            // added it accepts everything.
            return f => true;
        }
        /// <summary>
        /// Composes a false expression.
        /// </summary>
        /// <typeparam name="T">The type of expression.</typeparam>
        /// <returns>Returns an expression that's always false.</returns>
        public static Expression<Func<T, bool>> False<T>()
        {
            // Seed for Or chains: False<T>().Or(a).Or(b) behaves as a || b, and with no terms
            // added it accepts nothing.
            return f => false;
        }

        /// <summary>
        /// Joins two expressions using an Expression.OrElse operator.
        /// </summary>
        /// <typeparam name="T">The type of expression.</typeparam>
        /// <param name="expr1">The first expression.</param>
        /// <param name="expr2">The second expression.</param>
        /// <returns>Returns an expression representing an Or otherwise relationship among the expressions.</returns>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1,
                                                            Expression<Func<T, bool>> expr2)
        {
            // expr2 is invoked with expr1's parameters rather than having its body copied in, so
            // the two lambdas may use different parameter objects; the result keeps expr1's
            // parameters.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>
                  (Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }

        /// <summary>
        /// Joins two expressions using an Expression.AndAlso operator.
        /// </summary>
        /// <typeparam name="T">The type of expression.</typeparam>
        /// <param name="expr1">The first expression.</param>
        /// <param name="expr2">The second expression.</param>
        /// <returns>Returns an expression representing an And otherwise relationship among the expressions.</returns>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1,
                                                             Expression<Func<T, bool>> expr2)
        {
            // Built the same way as Or; AndAlso short-circuits, so expr2 is evaluated only when
            // expr1 is true.
            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>
                  (Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }
    }
}
