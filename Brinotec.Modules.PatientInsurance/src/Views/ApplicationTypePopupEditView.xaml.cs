/*
 * A Telerik RadWindow popup for editing an application type. It is exported under its fully
 * qualified type name as the contract string, and NonShared gives each import its own window.
 */
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using Brinotec.Modules.PatientInsurance.ViewModels;

namespace Brinotec.Modules.PatientInsurance.Views
{
    [Export("Brinotec.Modules.PatientInsurance.Views.ApplicationTypePopupEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ApplicationTypePopupEditView : RadWindow
    {
        public ApplicationTypePopupEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binding depends on this injection, because the window's DataContext is set only here.
        /// </summary>
        [Import]
        public ApplicationTypePopupEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
