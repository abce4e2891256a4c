using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    [Export("NoShowAppointmentView")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NoShowAppointmentView : RadWindow
    {
        /// <summary>
        /// NonShared gives each no-show dialog its own window and view model instance.
        /// </summary>
        public NoShowAppointmentView()
        {
            InitializeComponent();
        }

        [Import]
        public NoShowAppointmentViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
