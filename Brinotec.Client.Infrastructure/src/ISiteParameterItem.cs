/*
 * MEF-exported entry for a site parameter, giving its name, view and rule name.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface ISiteParameterItem
    {
        string Name { get; }
        string NavigationView { get; }
        string RuleName { get; }
    }
}
