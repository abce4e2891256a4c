/*
 * Patient banner control that loads its XAML content only at run time, skipping
 * InitializeComponent when hosted by a designer.
 */
using System.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    public partial class AppPatientBanner : UserControl
    {
        public AppPatientBanner()
        {
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                InitializeComponent();
        }
    }
}
