using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.Services;

namespace Brinotec.Client
{
    /// <summary>
    /// The main window; its ShellLayoutRegion shows the login view, then the layout.
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The layout's view model; created when first needed, after the shell is the main window.
        /// </summary>
        [Import]
        public Lazy<IWorkspaceService> WorkspaceService { get; set; }

        /// <summary>
        /// Ctrl+Shift with a key goes to the workspace's shortcut keys (M: module selector; the selected module's
        /// own keys, e.g. Tab and 1-6 for the open patients); plain keys stay with the focused control.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                this.WorkspaceService.Value.HandleShortcutKeys(e);
            }
        }
    }
}
