/*
 * Applies one ISortExpression at a time to a collection.
 */
namespace Brinotec.Client.Infrastructure.Controls.ListBoxEx
{
    public interface ISortedCollection
    {
        void Sort(ISortExpression sortExpression);
    }
}
