/*
 * Loads a banner's XAML markup; it has no MEF export and no view model.
 */
using System.Windows.Controls;

namespace Brinotec.Modules.Adt.Views
{
    public partial class AdmissionBanner : UserControl
    {
        public AdmissionBanner()
        {
            InitializeComponent();
        }
    }
}
