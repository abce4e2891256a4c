/*
 * MEF-exported view whose PolicyMaintenanceItemViewModel is injected as DataContext. No
 * PartCreationPolicy is set, so MEF's default Any applies and the container may hand out one
 * shared view instead of a new one for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PolicyMaintenanceItemView")]
    public partial class PolicyMaintenanceItemView
    {
        public PolicyMaintenanceItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is the generic import into a view.
        /// </summary>
        [Import]
        public PolicyMaintenanceItemViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
