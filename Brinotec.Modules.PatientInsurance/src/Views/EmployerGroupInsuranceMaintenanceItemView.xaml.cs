/*
 * MEF exports this item control under a contract name and injects its view model as the
 * DataContext. No creation policy is set, so MEF's default sharing rules apply.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("EmployerGroupInsuranceMaintenanceItemView")]
	public partial class EmployerGroupInsuranceMaintenanceItemView : UserControl
	{
		public EmployerGroupInsuranceMaintenanceItemView()
		{
			InitializeComponent();
		}

		[Import]
		public EmployerGroupInsuranceMaintenanceItemViewModel ViewModel
		{
			set
			{
				// Assigning DataContext here replaces any value inherited from a parent element.
				this.DataContext = value;
			}
		}
	}
}
