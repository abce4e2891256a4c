/*
 * Pairs a display text and a sort direction with a typed key lambda. Through ISortExpression it
 * exposes the lambda and the key type without the generic arguments.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    /// <summary>
    /// A named sort of T by a key, e.g. ("Patient", x => x.Patient.Name), ascending unless told.
    /// </summary>
    public class SortExpression<T, TKey> : ISortExpression
    {
        public SortExpression(string text, Expression<Func<T, TKey>> expression, ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            Text = text;
            Expression = expression;
            SortDirection = sortDirection;
        }

        /// <summary>
        /// Stored as a plain LambdaExpression, so code that holds only an ISortExpression can use
        /// it; PropertyType gives TKey.
        /// </summary>
        public LambdaExpression Expression { get; private set; }

        public string Text { get; private set; }

        public Type PropertyType
        {
            get { return typeof(TKey); }
        }

        public ListSortDirection SortDirection { get; private set; }

        /// <summary>
        /// Returns Text, so a list showing these objects displays the sort's name.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
}
