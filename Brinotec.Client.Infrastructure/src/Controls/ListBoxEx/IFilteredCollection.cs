/*
 * Lets a collection be filtered by a set of IFilterExpression values in one call.
 */
using System.Collections.Generic;

namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    public interface IFilteredCollection
    {
        void FilterData(ICollection<IFilterExpression> expression);
    }
}
