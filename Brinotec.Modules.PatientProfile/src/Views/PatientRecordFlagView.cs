/*
 * MEF-exported WPF user control, created anew for each import, that Prism orders in a region by
 * its sort hint and binds to an injected view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    [Export("PatientRecordFlagView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewSortHint("006")]
    public partial class PatientRecordFlagView : UserControl
    {
        public PatientRecordFlagView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF injects this after the constructor runs, so XAML bindings resolve only once
        /// DataContext is set.
        /// </summary>
        [Import]
        public PatientRecordFlagViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }
    }
}
