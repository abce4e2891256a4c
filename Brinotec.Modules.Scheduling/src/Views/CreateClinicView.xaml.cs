/*
 * Code-behind for a RadWindow exported under a string contract name as a non-shared part; setting
 * the imported view model makes it the window's DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("CreateClinicView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CreateClinicView : RadWindow
    {
        public CreateClinicView()
        {
            InitializeComponent();
        }

        [Import]
        public CreateClinicViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
