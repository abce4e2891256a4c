/*
 * Address editing view exported to MEF as AddressEditView, one instance per request, with the
 * imported view model as its DataContext and a guard on the zip code masked input.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;
using Telerik.Windows.Controls.MaskedInput;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AddressEditView.xaml
    /// </summary>
    [Export("AddressEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddressEditView
    {
        public AddressEditView()
        {
            InitializeComponent();
        }
        [Import]
        public AddressEditViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }

        /// <summary>
        /// Rejects any new zip code value whose text contains a backspace character by marking the
        /// change handled, which keeps the masked input at its old value; a null new value is let
        /// through.
        /// </summary>
        private void rmtbZipCode_ValueChanging(object sender, RadMaskedInputValueChangingEventArgs e)
        {
            if (e.NewValue != null && e.NewValue.ToString().Contains("\b"))
                e.Handled = true;
        }
    }
}
