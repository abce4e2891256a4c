/*
 * Code-behind for a Telerik RadWindow popup, exported under its full type name as the contract
 * string and built anew per request, whose imported view model is assigned as DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;
using System.Windows;
namespace Brinotec.Modules.Scheduling.Views
{
    [Export("Brinotec.Modules.Scheduling.Views.AccessTypePopupEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AccessTypePopupEditView : RadWindow
    {
        public AccessTypePopupEditView()
        {
            InitializeComponent();
        }

        [Import]
        public AccessTypePopupEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
