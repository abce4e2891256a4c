/*
 * The popup editor is exported under its full type name with a new instance per import. The
 * imported view model becomes its binding source.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("Brinotec.Modules.PatientInsurance.Views.InsurancePopupEditView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class InsurancePopupEditView
	{
		public InsurancePopupEditView()
		{
			InitializeComponent();
		}

		[Import]
		public InsurancePopupEditViewModel ViewModel
		{
			set
			{
				this.DataContext = value;
			}
		}
	}
}
