/*
 * MEF exports this RadWindow popup by name and creates a new one per import. The imported
 * SchedulingHolidayEditViewModel becomes its DataContext, so the window's bindings read from that
 * view model.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// The popup that adds a holiday or renames one (SchedulingHolidayEditViewModel).
    /// </summary>
    [Export("SchedulingHolidayEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingHolidayEditView : RadWindow
    {
        public SchedulingHolidayEditView()
        {
            InitializeComponent();
        }

        [Import]
        public SchedulingHolidayEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
