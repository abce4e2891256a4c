/*
 * MEF exports this view as AddressHistoryView and builds a new one for each request.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// Interaction logic for AddressHistoryView.xaml
    /// </summary>
    [Export("AddressHistoryView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AddressHistoryView
    {
        public AddressHistoryView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// MEF sets this after construction, and the view model then serves as the DataContext for
        /// the XAML bindings.
        /// </summary>
        [Import]
        public AddressHistoryViewModel ViewModel
        {
            set
            {
                base.DataContext = value;
            }
        }
    }
}
