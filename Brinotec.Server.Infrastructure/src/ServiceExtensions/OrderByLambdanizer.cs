/*
 * Turns a comma-separated sort specification into a chain of Queryable ordering calls built at run
 * time. The constructor splits the text into nodes. ApplyTo then handles each node in turn:
 * GetNodeProperties reads a slash-separated property path and an optional direction, a
 * property-access lambda is built from that path, and GetOrderingMethod picks OrderBy or
 * OrderByDescending for the first node and ThenBy or ThenByDescending for the rest.
 * GenericMethodOf resolves the four generic method definitions once, into static fields.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using OrderByDirection = System.ComponentModel.ListSortDirection;

namespace Brinotec.Infrastructure.ServiceExtensions
{
        public sealed class OrderByLambdanizer
        {
            private IList<string> m_nodes;
         
            public OrderByLambdanizer(string orderByRawValue)
            {
                // Splits on every comma and trims each node, so "Name, Age" yields "Age";
                // a null value throws here.
                m_nodes = orderByRawValue.Split(',').Select(n => n.Trim()).ToList();
            }

            /// <summary>
            /// The slash is the path separator GetNodeProperties splits on, so true means some node
            /// reaches through a nested property; null gives false.
            /// </summary>
            public static bool ContainsNestedOrderBy(string rawValue)
            {
                return rawValue != null && rawValue.Contains('/');
            }

            public IOrderedQueryable<T> ApplyTo<T>(IQueryable<T> query)
            {
                // The seed is null so the first node starts a fresh ordering on query and each
                // later node extends the ordered result of the step before it.
                return m_nodes.Aggregate((IOrderedQueryable<T>)null, (a, n) =>
                {
                    var prm = Expression.Parameter(typeof(T), "x");
                    var props = GetNodeProperties(n);
                    // Folds the path into nested member access, so ["Address","City"] becomes
                    // x.Address.City; a name that is not a property of the current type throws
                    // from Expression.Property.
                    var lambda = Expression.Lambda(props.Item1.Aggregate((MemberExpression)null, (me, s) => me == null ? Expression.Property(prm, s) : Expression.Property(me, s)), prm);
                    var definition = GetOrderingMethod<T>(props.Item2, a != null, lambda);
                    // The ordering methods are static, so the target is null and the two arguments
                    // are the source sequence and the key selector.
                    return definition.Invoke(null, new object[2]{a ?? query, lambda}) as IOrderedQueryable<T>;
                });
            }

            static private Tuple<string[], OrderByDirection> GetNodeProperties(string node)
            {
                if (node.Contains(' '))
                {
                    // Only the text after the first space is checked, case-sensitively, for
                    // "desc": "Address/City desc" gives ["Address","City"] and Descending, while
                    // "Name asc" or "Name DESC" stays Ascending.
                    if (node.Substring(node.IndexOf(' ')).Contains("desc"))
                        return new Tuple<string[], OrderByDirection>(node.Substring(0, node.IndexOf(' ')).Split('/'), OrderByDirection.Descending);
                    return  new Tuple<string[], OrderByDirection>(node.Substring(0, node.IndexOf(' ')).Split('/'), OrderByDirection.Ascending);
                }
                return  new Tuple<string[], OrderByDirection>(node.Split('/'), OrderByDirection.Ascending);
            }

            static private MethodInfo GetOrderingMethod<T>(OrderByDirection orderByDirection, bool isOrdered, LambdaExpression expression)
            {
                MethodInfo definition = null;

                if (orderByDirection == OrderByDirection.Ascending)
                {
                    if (isOrdered)
                    {
                        // The definition is closed over the element type and the selector's result
                        // type, for example T and string when the path ends at a string property.
                        definition = _thenByMethod.MakeGenericMethod(typeof (T), expression.Body.Type);
                    }
                    else
                    {
                        definition = _orderByMethod.MakeGenericMethod(typeof (T), expression.Body.Type);
                    }
                    return definition;
                }
                if (isOrdered)
                {
                    definition = _thenByDescendingMethod.MakeGenericMethod(typeof(T), expression.Body.Type);
                }
                else
                {
                    definition = _orderByDescendingMethod.MakeGenericMethod(typeof(T), expression.Body.Type);
                }
                return  definition;
            }

            static private MethodInfo GenericMethodOf<TReturn>(System.Linq.Expressions.Expression<Func<object, TReturn>> expression)
            {
                LambdaExpression lambda = expression;
                // The expression is only inspected, never run; GetGenericMethodDefinition drops
                // the int type arguments so the definition can be closed again with
                // MakeGenericMethod.
                return ((lambda.Body as MethodCallExpression).Method).GetGenericMethodDefinition();
            }

            static private readonly MethodInfo _orderByMethod = GenericMethodOf(_ => Queryable
                                                                                        .OrderBy(default(IQueryable<int>),
                                                                                                 default(Expression<Func<int, int>>)));

            static private readonly MethodInfo _orderByDescendingMethod = GenericMethodOf(_ => Queryable
                                                                                                  .OrderByDescending(default(IQueryable<int>),
                                                                                                                     default(Expression<Func<int, int>>)));
            static private readonly MethodInfo _thenByMethod = GenericMethodOf(_ => Queryable
                                                                                        .ThenBy(default(IOrderedQueryable<int>),
                                                                                                default(Expression<Func<int, int>>)));

            static private readonly MethodInfo _thenByDescendingMethod = GenericMethodOf(_ => Queryable
                                                                                                  .ThenByDescending(default(IOrderedQueryable<int>),
                                                                                                                    default(Expression<Func<int, int>>)));
        }
   }
