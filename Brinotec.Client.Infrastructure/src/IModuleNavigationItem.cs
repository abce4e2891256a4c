/*
 * Entry for a top-level module, exported to MEF for every implementer through InheritedExport.
 * Besides its display and ordering data, it lists hub names as strings and handles key presses
 * passed to it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Brinotec.Client.Infrastructure
{
    [InheritedExport]
    public interface IModuleNavigationItem
    {
        string Name { get; }
        string NavigationView { get; }
        int SortOrder { get; }
        List<string> SignalRHubs { get; }
        bool IsVisible { get; }
        void HandleShortcutKeys(KeyEventArgs args);
    }
}
