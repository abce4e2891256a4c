/*
 * A popup editor is exported under its full type name, and a new instance is built per import. It
 * uses the injected view model as its DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("Brinotec.Modules.PatientInsurance.Views.EmployerGroupInsurancePopupEditView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class EmployerGroupInsurancePopupEditView
	{
		public EmployerGroupInsurancePopupEditView()
		{
			InitializeComponent();
		}

		[Import]
		public EmployerGroupInsurancePopupEditViewModel ViewModel
		{
			set
			{
				// Bindings declared in the XAML resolve against this view model once MEF sets the
				// property.
				this.DataContext = value;
			}
		}
	}
}
