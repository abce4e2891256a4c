/*
 * The cases list control is exported under its own contract name, and each import gets a new
 * instance whose injected view model becomes the binding source.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("BenefitsCoordinatorCasesView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class BenefitsCoordinatorCasesView : UserControl
	{
		public BenefitsCoordinatorCasesView()
		{
			InitializeComponent();
		}

		[Import]
		public BenefitsCoordinatorCasesViewModel ViewModel
		{
			// The property is write-only. MEF sets it after the constructor has run, so the
			// bindings built by InitializeComponent update once the view model arrives.
			set
			{
				this.DataContext = value;
			}
		}
	}
}
