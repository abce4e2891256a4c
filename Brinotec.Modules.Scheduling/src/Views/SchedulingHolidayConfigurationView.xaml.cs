/*
 * MEF exports this control under the name "SchedulingHolidayConfigurationView" and creates a new
 * instance per import. The imported SchedulingHolidayConfigurationViewModel becomes its
 * DataContext, so the XAML bindings resolve against it.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The holidays of the scheduling table maintenance.
    /// </summary>
    [Export("SchedulingHolidayConfigurationView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingHolidayConfigurationView : UserControl
    {
        public SchedulingHolidayConfigurationView()
        {
            InitializeComponent();
        }

        [Import]
        public SchedulingHolidayConfigurationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
