/*
 * MEF-exported entry for table maintenance, adding a section name to name, view and rule name.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface ITableMaintenanceItem
    {
        string Name { get; }
        string NavigationView { get; }
        string Section { get; }
        string RuleName { get; }
    }
}
