/*
 * A MEF-exported WPF view, created anew for each request, that sets its imported view model as its
 * DataContext so the XAML bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientWorkspace.ViewModels;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    [Export("ReleaseNotesView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReleaseNotesView : UserControl
    {
        public ReleaseNotesView()
        {
            InitializeComponent();
        }

        [Import]
        public ReleaseNotesViewModel ViewModel
        {
            // Write-only: MEF sets it after the constructor runs, so bindings only see data once
            // this import is satisfied.
            set { DataContext = value; }
        }
    }
}
