/*
 * MEF creates a fresh case-detail control for each import of this contract name, then injects its
 * view model, which becomes the DataContext that the XAML bindings read.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("BenefitCoordinatorCaseDetailView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class BenefitCoordinatorCaseDetailView : UserControl
	{
		public BenefitCoordinatorCaseDetailView()
		{
			InitializeComponent();
		}

		[Import]
		public BenefitCoordinatorCaseDetailViewModel ViewModel
		{
			get
			{
				// This cast throws if DataContext holds any other type, including a value
				// inherited from a parent element.
				return (BenefitCoordinatorCaseDetailViewModel)DataContext;
			}
			set
			{
				DataContext = value;
			}
		}
	}
}
