/*
 * Entry for the configuration menu; InheritedExport makes MEF export every implementing class
 * under this interface.
 */
using System.ComponentModel.Composition;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface IConfigurationItem
    {
        string Name { get; }
        string NavigationView { get; }
        int SortOrder { get; }
        string RuleName { get; }
    }
}
