// Stand-in for Prism 4's Microsoft.Practices.Prism.Regions.Behaviors.IHostAwareRegionBehavior.
using System.Windows;

namespace Microsoft.Practices.Prism.Regions.Behaviors
{
    /// <summary>
    /// A behavior that needs the control hosting its region; adapters set HostControl before attaching it.
    /// </summary>
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }
}
