using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.PatientProfile.ViewModels;

namespace Brinotec.Modules.PatientProfile.Views
{
    /// <summary>
    /// The patient's previous communities, newest first, as the address history loads them.
    /// </summary>
    [Export("CommunityHistoryView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CommunityHistoryView : UserControl
    {
        public CommunityHistoryView()
        {
            InitializeComponent();
        }

        [Import]
        public AddressHistoryViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
