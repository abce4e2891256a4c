/*
 * Code-behind for a WPF view exported to MEF under a string contract. A new instance is made for
 * each import, and the injected GuarantorEditViewModel becomes the DataContext that the XAML
 * bindings read.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("GuarantorEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GuarantorEditView
    {
        public GuarantorEditView()
        {
            InitializeComponent();
        }

        [Import]
        public GuarantorEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
