/*
 * Code-behind for a ChildWindow dialog. The OK and Cancel handlers set DialogResult to true or
 * false, which closes the window and reports the choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brinotec.Modules.PatientWorkspace.Views
{
    public partial class RegionChildWindow : ChildWindow
    {
        public RegionChildWindow()
        {
            this.InitializeComponent();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
