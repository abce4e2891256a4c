using System;
using System.Linq.Expressions;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    /// <summary>
    /// A named grouping of T by a key property, e.g. ("Type", x => x.Type).
    /// </summary>
    public class GroupExpression<T, TKey> : IGroupExpression
    {
        public GroupExpression(string text, Expression<Func<T, TKey>> expression)
        {
            Text = text;
            Expression = expression;
        }

        public LambdaExpression Expression { get; private set; }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
