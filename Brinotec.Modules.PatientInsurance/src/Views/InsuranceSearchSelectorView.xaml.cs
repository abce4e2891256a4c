/*
 * MEF builds a new search selector control for each import and injects its view model. That view
 * model is the DataContext the control's XAML binds to.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
	[Export("InsuranceSearchSelectorView")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class InsuranceSearchSelectorView : UserControl
	{
		public InsuranceSearchSelectorView()
		{
			InitializeComponent();
		}

		[Import]
		public InsuranceSearchSelectorViewModel ViewModel
		{
			set
			{
				this.DataContext = value;
			}
		}
	}
}
