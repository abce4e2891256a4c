/*
 * Code-behind for a non-shared user control; construction only builds the XAML, and the view model
 * MEF injects afterwards becomes the DataContext its bindings read.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Scheduling.ViewModels;
using System.Windows.Controls;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ResourceGroupMaintenanceEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResourceGroupMaintenanceEditView : UserControl
    {
        public ResourceGroupMaintenanceEditView()
        {
            InitializeComponent();
        }

        [Import]
        public ResourceGroupMaintenanceEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
