/*
 * MEF-exported entry for a patient workspace: name, view, sort position, sub-navigation region and
 * rule string.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface IPatientWorkspaceItem
    {
        string Name { get; }
        string NavigationView { get; }
        int SortOrder { get; }
        string SubNavigationRegion { get; }
        string Rule { get; }

    }
}
