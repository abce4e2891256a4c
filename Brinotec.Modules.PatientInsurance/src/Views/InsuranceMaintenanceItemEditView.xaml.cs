/*
 * Each import of this contract name builds a new edit control. The imported view model is stored
 * only as its DataContext, so it has no backing field.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("InsuranceMaintenanceItemEditView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class InsuranceMaintenanceItemEditView : UserControl
	{
		public InsuranceMaintenanceItemEditView()
		{
			InitializeComponent();
		}

		[Import]
		public InsuranceMaintenanceItemEditViewModel ViewModel
		{
			set
			{
				this.DataContext = value;
			}
		}
	}
}
