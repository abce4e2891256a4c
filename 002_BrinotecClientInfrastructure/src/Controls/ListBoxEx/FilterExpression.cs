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
    }

    public interface IFilterExpression
    {
        FilterMode Mode { get; set; }
        string Text { get; set; }
        LambdaExpression Predicate { get; }
        IList<IFilterExpression> Expressions { get; }
    }
}
