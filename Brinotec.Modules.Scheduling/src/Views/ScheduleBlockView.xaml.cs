/*
 * Schedule-block dialog window exported to MEF, with a new instance per import; the imported view
 * model becomes its DataContext.
 */
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("ScheduleBlockView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScheduleBlockView : RadWindow
    {
        public ScheduleBlockView()
        {
            InitializeComponent();
        }

        [Import]
        public ScheduleBlockViewModel ViewModel
        {
            // Setter only, so DataContext is the one way back to the view model.
            set { this.DataContext = value; }
        }
    }
}
