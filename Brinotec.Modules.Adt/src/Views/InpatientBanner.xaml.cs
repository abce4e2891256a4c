/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Brinotec.Modules.Adt.Views
{
    public partial class InpatientBanner : UserControl
    {
        public InpatientBanner()
        {
            InitializeComponent();
        }
    }
}
