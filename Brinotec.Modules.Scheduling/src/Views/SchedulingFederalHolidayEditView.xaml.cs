/*
 * Code-behind for a RadWindow exported by string contract with a new instance per request; it
 * holds no logic beyond assigning the imported view model to DataContext for XAML bindings.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("SchedulingFederalHolidayEditView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingFederalHolidayEditView : RadWindow
    {
        public SchedulingFederalHolidayEditView()
        {
            InitializeComponent();
        }

        [Import]
        public SchedulingFederalHolidayEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
