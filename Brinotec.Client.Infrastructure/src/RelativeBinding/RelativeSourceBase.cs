/*
 * Empty abstract base that gives relative-source types such as BindingList a common type.
 */
namespace Brinotec.Client.Infrastructure.RelativeBinding
{
    public abstract class RelativeSourceBase
    {
    }
}
