using System.ComponentModel.Composition;
using System.Windows.Controls;
using Brinotec.Modules.Scheduling.ViewModels;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The clinic and status filter left of the schedule (SchedulerLeftRegion).
    /// </summary>
    [Export("ScheduleFilterView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScheduleFilterView : UserControl
    {
        public ScheduleFilterView()
        {
            InitializeComponent();
        }

        [Import]
        public ScheduleFilterViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
