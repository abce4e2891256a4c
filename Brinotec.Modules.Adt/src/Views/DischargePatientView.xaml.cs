/*
 * Discharge screen exported to MEF under a string contract name; each request creates a new
 * instance whose data context is an imported view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Brinotec.Modules.Adt.ViewModels;

namespace Brinotec.Modules.Adt.Views
{
    [Export("DischargePatientView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DischargePatientView
    {
        public DischargePatientView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this write-only property after the constructor, so XAML bindings resolve once
        /// it arrives.
        /// </summary>
        [Import]
        public DischargePatientViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
