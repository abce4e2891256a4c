/*
 * Code-behind for a view exported to MEF under a string contract name; MEF builds a new instance
 * for each request and injects a view model, which becomes the data context for the XAML bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("PatientAdmissionDetailView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientAdmissionDetailView : UserControl
    {
        public PatientAdmissionDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this write-only property after the constructor has run, so bindings pick up the
        /// view model only once it is assigned.
        /// </summary>
        [Import]
        public PatientAdmissionDetailViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
