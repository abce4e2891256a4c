/*
 * Two ways to find a relative binding source: the parent's DataContext or an ancestor search.
 */
namespace Brinotec.Client.Infrastructure.RelativeBinding
{
    public enum RelativeSourceMode
    {
        ParentDataContext,
        FindAncestor
    }
}
