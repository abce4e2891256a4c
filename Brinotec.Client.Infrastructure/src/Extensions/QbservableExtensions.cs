/*
 * Adds sorting and batching extensions for Rx IQbservable sources. One sort overload finds
 * Queryable.OrderBy or OrderByDescending by reflection, for a key type known only at run time. The
 * typed overloads cast the source to IOrderedQueryable<T> and call the standard operators. Each
 * sort casts its result back to IQbservable<T> and throws InvalidOperationException for a null
 * source or, in the typed overloads, for a source that isn't IOrderedQueryable<T>. Batching leaves
 * the query expression and buffers items locally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Brinotec.Client.Infrastructure.Extensions
{
    public static class QbservableExtensions
    {
        /// <summary>
        /// Sorts with a key type known only at run time, by reflecting over Queryable.OrderBy or
        /// OrderByDescending and choosing the two-parameter overload.
        /// </summary>
        public static IQbservable<T> OrderBy<T>(this IQbservable<T> source, Type keyType,
            LambdaExpression lambda,
            ListSortDirection sortDirection = ListSortDirection.Ascending)
        {

            // For a non-null source, the two tests below cover both enum values, and any other
            // cast integer falls through to the throw. Invoke accepts the source only if it is
            // also an IQueryable<T>, and the as cast gives null if the sorted result isn't an
            // IQbservable<T>.
            if (source != null)
            {
                if (sortDirection ==
                                   ListSortDirection.Ascending)
                    return typeof(Queryable).GetMethods().
                        Single(method => method.Name == "OrderBy"
                                         && method.IsGenericMethodDefinition
                                         && method.GetGenericArguments().Length == 2
                                         && method.GetParameters().Length == 2)
                        .MakeGenericMethod(typeof(T), keyType)
                        .Invoke(null, new Object[] { source, lambda })
                        as IQbservable<T>;
                if (sortDirection == ListSortDirection.Descending)
                    return typeof(Queryable).GetMethods().
                        Single(method => method.Name == "OrderByDescending"
                                         && method.IsGenericMethodDefinition
                                         && method.GetGenericArguments().Length == 2
                                         && method.GetParameters().Length == 2)
                        .MakeGenericMethod(typeof(T), keyType)
                        .Invoke(null, new Object[] { source, lambda })
                        as IQbservable<T>;
            }
            // Reached for a null source, and it gives this message even though the cause is the
            // null.
            throw new InvalidOperationException("Qbservable should implement IOrderedQueryable");
        }

        public static IQbservable<T> OrderBy<T, TKey>(this IQbservable<T> source,
            Expression<Func<T, TKey>> keySelector,
            ListSortDirection? sortDirection)
        {
            // After this default, the ternary below sorts ascending for every value except
            // Descending, where the reflective overload throws for an unknown direction.
            if (sortDirection == null)
                sortDirection = ListSortDirection.Ascending;
            // Anything that isn't IOrderedQueryable throws. A null direction means ascending.
            if (source is IOrderedQueryable<T>)
                return (sortDirection == ListSortDirection.Descending
                            ? ((IOrderedQueryable<T>)source).OrderByDescending(keySelector)
                            : ((IOrderedQueryable<T>)source).OrderBy(keySelector))
                       as IQbservable<T>;
            // A null source also ends here, because the is test is false for null.
            throw new InvalidOperationException("Qbservable should implement IOrderedQueryable");
        }

        public static IQbservable<T> OrderBy<T, TKey>(this IQbservable<T> source,
            Expression<Func<T, TKey>> keySelector)
        {

            // TKey fixes the key type at compile time, so no MethodInfo lookup is needed here.
            if (source is IOrderedQueryable<T>)
                return ((IOrderedQueryable<T>)source).OrderBy(keySelector)
                       as IQbservable<T>;
            throw new InvalidOperationException("Qbservable should implement IOrderedQueryable");
        }

        public static IQbservable<T> OrderByDescending<T, TKey>(this IQbservable<T> source,
            Expression<Func<T, TKey>> keySelector)
        {

            if (source is IOrderedQueryable<T>)
                return ((IOrderedQueryable<T>)source).OrderByDescending(keySelector)
                       as IQbservable<T>;
            throw new InvalidOperationException("Qbservable should implement IOrderedQueryable");
        }

        /// <summary>
        /// Groups items into lists of buffer items (default 500), and the last list may be shorter.
        /// </summary>
        public static IObservable<IList<T>> Buffered<T>(this IQbservable<T> source, int buffer = 500)
        {
            // AsObservable ends the expression-tree query, so Buffer runs locally on received
            // items, and a buffer of zero or less makes Buffer throw ArgumentOutOfRangeException.
            return source.AsObservable().Buffer(buffer);
        }

    }
}
