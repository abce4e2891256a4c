/*
 * Turns a LINQ expression tree into a query string. Read walks the call chain recursively,
 * starting from the innermost source, and collects filter strings and clauses into this instance's
 * lists; Parse then assembles the options from those lists. Before WhereExpressionParser renders a
 * Where predicate, LocalValueEvaluator folds its parameter-free parts into constants, and the
 * values that parser reports are also added to Clauses. The lists are never cleared, so an
 * instance serves a single Parse call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using QueryProvider.Clauses;

namespace QueryProvider.ExpressionParsers
{
    /// <summary>
    /// Reads the operator chain of a WebQbservable (Where, OrderBy, OrderByDescending, ThenBy,
    /// ThenByDescending, Skip, Take, in any order) into clauses and writes them as the query
    /// options $filter, $orderby, $skip and $top. The bare query gives an empty string.
    /// </summary>
    internal class ExpressionParser
    {
        private readonly Expression expression;
        /// <summary>
        /// In reading order, this holds the where values, order-by, then-by, skip and take clauses,
        /// all exposed through Clauses.
        /// </summary>
        private readonly List<QueryClause> clauses = new List<QueryClause>();
        /// <summary>
        /// One rendered filter per Where call.
        /// </summary>
        private readonly List<string> filters = new List<string>();

        public ExpressionParser(Expression expression)
        {
            this.expression = expression;
        }

        public ICollection<QueryClause> Clauses
        {
            get { return clauses; }
        }

        /// <summary>
        /// For example Where(x => x.Name == "a").OrderByDescending(x => x.Date).Skip(20).Take(10)
        /// gives "$filter=Name%20eq%20'a'&amp;$orderby=Date%20desc&amp;$skip=20&amp;$top=10". Several
        /// Where calls are joined with "and", each in parentheses.
        /// </summary>
        public string Parse()
        {
            Read(expression);

            var options = new List<string>();
            if (filters.Count > 0)
            {
                // One filter is used as is; two give "(A) and (B)".
                var filter = filters.Count == 1 ? filters[0] : string.Join(" and ", filters.Select(f => "(" + f + ")"));
                options.Add("$filter=" + Uri.EscapeDataString(filter));
            }

            // Each OrderByClause becomes its property path, with " desc" when descending, and the
            // paths are joined with commas in clause order.
            var orderBy = clauses.OfType<OrderByClause>()
                .Select(o => o.Direction == OrderByDirection.Descending ? o.PropertyName + " desc" : o.PropertyName)
                .ToList();
            if (orderBy.Count > 0)
            {
                options.Add("$orderby=" + Uri.EscapeDataString(string.Join(",", orderBy)));
            }

            // Only the last Skip and the last Take are written, so Skip(10).Skip(5) gives $skip=5,
            // not 15.
            var skip = clauses.OfType<SkipClause>().LastOrDefault();
            if (skip != null)
            {
                options.Add("$skip=" + skip.Size);
            }

            var take = clauses.OfType<TakeClause>().LastOrDefault();
            if (take != null)
            {
                options.Add("$top=" + take.Size);
            }

            // Options always appear in the order filter, orderby, skip, top.
            return string.Join("&", options);
        }

        /// <summary>
        /// The source of each call is read first, so clauses are kept in the order they were written.
        /// </summary>
        private void Read(Expression node)
        {
            // Casts wrapped around a call's source are peeled off before it is examined.
            while (node.NodeType == ExpressionType.TypeAs || node.NodeType == ExpressionType.Convert)
            {
                node = ((UnaryExpression)node).Operand;
            }

            // A constant is the root query source and ends the recursion.
            if (node.NodeType == ExpressionType.Constant)
            {
                return;
            }

            var call = node as MethodCallExpression;
            // Only two-argument calls (a source plus one operand) are read; any other node or
            // argument count throws with the method or node type in the message.
            if (call == null || call.Arguments.Count != 2)
            {
                throw new InvalidQueryException(string.Format(Strings.ExpressionTypeNotSupported, call != null ? call.Method.Name : node.NodeType.ToString()));
            }

            // The source is read before this call's own clause is added.
            Read(call.Arguments[0]);

            switch (call.Method.Name)
            {
                case "Where":
                    // Queryable operators receive quoted lambdas, so the quote is removed before
                    // the cast.
                    var predicate = (LambdaExpression)StripQuotes(call.Arguments[1]);
                    var body = new LocalValueEvaluator().Visit(predicate.Body);
                    var parser = new WhereExpressionParser(body);
                    // The rendered filter is trimmed, and the parser's values are then added to
                    // Clauses.
                    filters.Add(parser.Parse().Trim());
                    clauses.AddRange(parser.Values);
                    break;

                case "OrderBy":
                case "OrderByDescending":
                    // A new primary sort replaces the earlier ones, as it does in LINQ.
                    clauses.RemoveAll(c => c is OrderByClause);
                    clauses.Add(new OrderByClause(PropertyPath(call.Arguments[1], Strings.UnsupportedOrderByExpression),
                        call.Method.Name == "OrderBy" ? OrderByDirection.Ascending : OrderByDirection.Descending));
                    break;

                case "ThenBy":
                case "ThenByDescending":
                    // Then-by clauses are appended after the existing sort clauses without
                    // removing any.
                    clauses.Add(new ThenByClause(PropertyPath(call.Arguments[1], Strings.UnsupportedThenByExpression),
                        call.Method.Name == "ThenBy" ? OrderByDirection.Ascending : OrderByDirection.Descending));
                    break;

                case "Skip":
                    // The operand is evaluated now, so Skip(page * 10) with a captured page
                    // becomes a fixed number.
                    clauses.Add(new SkipClause(IntegerValue(call.Arguments[1], Strings.SkipExpressionMustContainIntegerValue)));
                    break;

                case "Take":
                    clauses.Add(new TakeClause(IntegerValue(call.Arguments[1], Strings.TakeExpressionMustContainIntegerValue)));
                    break;

                default:
                    throw new InvalidQueryException(string.Format(Strings.ExpressionTypeNotSupported, call.Method.Name));
            }
        }

        private static Expression StripQuotes(Expression node)
        {
            while (node.NodeType == ExpressionType.Quote)
            {
                node = ((UnaryExpression)node).Operand;
            }

            return node;
        }

        /// <summary>
        /// x => x.Address.City gives "Address/City".
        /// </summary>
        private static string PropertyPath(Expression keySelector, string error)
        {
            // A Convert wrapper around the selected member, for example to object or to a nullable
            // type, is ignored.
            var lambda = StripQuotes(keySelector) as LambdaExpression;
            var node = lambda != null ? lambda.Body : null;
            while (node != null && node.NodeType == ExpressionType.Convert)
            {
                node = ((UnaryExpression)node).Operand;
            }

            var names = new List<string>();
            // The members are collected from the outermost inward and inserted at the front, so
            // they end up in the order written.
            while (node is MemberExpression)
            {
                var member = (MemberExpression)node;
                names.Insert(0, member.Member.Name);
                node = member.Expression;
            }

            // The chain must end at the lambda's parameter: x => x, x => x.A + 1, or a member of a
            // captured variable all throw.
            if (names.Count == 0 || !(node is ParameterExpression))
            {
                throw new InvalidQueryException(error);
            }

            return string.Join("/", names);
        }

        private static int IntegerValue(Expression node, string error)
        {
            var constant = new LocalValueEvaluator().Visit(node) as ConstantExpression;
            // The value must be a boxed int; a long or any other type is rejected.
            if (constant == null || !(constant.Value is int))
            {
                throw new InvalidQueryException(error);
            }

            return (int)constant.Value;
        }

        /// <summary>
        /// Replaces each part of a filter that does not depend on the lambda's parameter, such as a
        /// captured variable (AppContext.CurrentDivision.ID) or a conversion of a constant, by its
        /// value, so that the where parser meets constants only.
        /// </summary>
        private class LocalValueEvaluator : Helpers.ExpressionVisitor
        {
            public override Expression Visit(Expression node)
            {
                // These nodes, and any subtree that mentions a parameter, are visited rather than
                // evaluated. In x.DivisionId == AppContext.CurrentDivision.ID, the left side uses
                // x and is kept, while the right side has no parameter and becomes a constant.
                if (node == null
                    || node.NodeType == ExpressionType.Constant
                    || node.NodeType == ExpressionType.Parameter
                    || node.NodeType == ExpressionType.Lambda
                    || node.NodeType == ExpressionType.Quote
                    || ParameterFinder.Uses(node))
                {
                    return base.Visit(node);
                }

                try
                {
                    // The subtree is compiled and run, and the constant keeps the node's static
                    // type. Any exception during evaluation is replaced by an
                    // InvalidQueryException.
                    return Expression.Constant(Expression.Lambda(node).Compile().DynamicInvoke(), node.Type);
                }
                catch (Exception)
                {
                    throw new InvalidQueryException(Strings.ExpressionNotSupportedToObtainAValue);
                }
            }
        }

        private class ParameterFinder : Helpers.ExpressionVisitor
        {
            /// <summary>
            /// Once set, the flag stays set for the rest of the walk.
            /// </summary>
            private bool found;

            /// <summary>
            /// Any parameter counts, including one belonging to a nested lambda.
            /// </summary>
            public static bool Uses(Expression node)
            {
                var finder = new ParameterFinder();
                finder.Visit(node);
                return finder.found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                found = true;
                return node;
            }
        }
    }
}
