/*
 * Describes one sort as an untyped key lambda with display text, the key's Type and a
 * ListSortDirection.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    public interface ISortExpression
    {
        LambdaExpression Expression { get; }
        string Text { get; }
        Type PropertyType { get; }
        ListSortDirection SortDirection { get; }
    }
}
