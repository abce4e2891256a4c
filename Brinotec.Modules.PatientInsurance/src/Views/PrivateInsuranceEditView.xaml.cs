/*
 * WPF control exported to MEF by contract name, one new instance per import, that takes its view
 * model through property injection.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

#region Module Usings
using Brinotec.Modules.PatientInsurance.ViewModels;
#endregion


namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("PrivateInsuranceEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PrivateInsuranceEditView : UserControl
    {
        public PrivateInsuranceEditView()
        {
            InitializeComponent();
        }

        [Import]
        public PrivateInsuranceEditViewModel ViewModel
        {
            set
            {
                // MEF sets this after the constructor, so XAML bindings resolve only once
                // composition supplies the model.
                DataContext = value;
            }
        }
    }
}
