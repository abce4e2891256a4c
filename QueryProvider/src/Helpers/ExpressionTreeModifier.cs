using System;
using System.Linq;
using System.Linq.Expressions;

namespace QueryProvider.Helpers {

    /// <summary>
    /// Rewrites a query expression to run against the given IQueryable. Every constant of type
    /// WebQbservable&lt;TData&gt; or a subclass is replaced, and other constants are returned
    /// unchanged. A WebQbservable with a different element type is not replaced.
    /// </summary>
    internal class ExpressionTreeModifier<TData> : ExpressionVisitor {
        private readonly IQueryable<TData> queryable;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionTreeModifier&lt;TData&gt;"/> class.
        /// </summary>
        /// <param name="queryable">The queryable.</param>
        internal ExpressionTreeModifier(IQueryable<TData> queryable) {
            this.queryable = queryable;
        }

        /// <summary>
        /// Copies the expression, replacing the query constant.
        /// </summary>
        /// <param name="expression">The expression.</param>
        internal Expression CopyAndModify(Expression expression) {
            return Visit(expression);
        }

        /// <summary>
        /// Visits the constant.
        /// </summary>
        /// <param name="c">The c.</param>
        protected override Expression VisitConstant(ConstantExpression c) {

            // replace the WebQbservable constant with the given queryable
            var type = typeof(WebQbservable<TData>);
            if (c.Type == type || c.Type.IsSubclassOf(type)) {
                return Expression.Constant(queryable);
            }

            return c;
        }
    }
}
