using System;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    /// <summary>
    /// Override is 0, so an unset Mode means Override, not And.
    /// </summary>
    public enum FilterMode
    {
        Override,
        And,
        // The modes below are named by the modules' filters; the list controls treat them as And.
        Attribute,
        Conjunction,
        Equals,
        Exclusive,
        Include,
        Inclusive,
        Multiple,
        ReadOnly,
        Replace,
        Single,
        StartingFrom,
    }

    public interface IFilterExpression
    {
        FilterMode Mode { get; set; }
        string Text { get; set; }
        LambdaExpression Predicate { get; }
        IList<IFilterExpression> Expressions { get; }
    }

    /// <summary>
    /// A named filter over T, e.g. ("Open", x => x.Status.Id == "O"); a null predicate names a group
    /// whose choices are added with Add, which returns this filter so calls chain.
    /// </summary>
    public class FilterExpression<T> : IFilterExpression
    {
        private readonly List<IFilterExpression> expressions = new List<IFilterExpression>();

        public FilterExpression(string text, Expression<Func<T, bool>> predicate = null, FilterMode mode = FilterMode.Override)
        {
            Text = text;
            Predicate = predicate;
            Mode = mode;
        }

        public FilterExpression(string text, FilterMode filterMode)
            : this(text, null, filterMode)
        {
        }

        public FilterMode Mode { get; set; }

        public string Text { get; set; }

        public LambdaExpression Predicate { get; private set; }

        public IList<IFilterExpression> Expressions
        {
            get { return expressions; }
        }

        public FilterExpression<T> Add(FilterExpression<T> expression)
        {
            expressions.Add(expression);
            return this;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
