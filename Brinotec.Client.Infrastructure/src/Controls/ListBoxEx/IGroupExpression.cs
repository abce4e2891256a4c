/*
 * Describes a grouping as an untyped lambda plus display text.
 */
using System.Linq.Expressions;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    public interface IGroupExpression
    {
        LambdaExpression Expression { get; }
        string Text { get; }
    }
}
