using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Modules.Scheduling.ViewModels;
using Telerik.ReportViewer.Silverlight;
using Telerik.Windows.Controls;

namespace Brinotec.Modules.Scheduling.Views
{
    /// <summary>
    /// Shows a scheduling report (letters, appointment lists, routing slip, wellness handout,
    /// waiting list) from the report service.
    /// </summary>
    [Export("SchedulingReportViewer")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SchedulingReportViewer : RadWindow
    {
        public SchedulingReportViewer()
        {
            InitializeComponent();
        }

        [Import]
        public SchedulingReportViewModel ViewModel
        {
            get { return DataContext as SchedulingReportViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The reports read the division and user, the report item's parameters, and the
        /// appointments, clinics and waiting-list priorities they were opened with.
        /// </summary>
        private void ReportViewerRenderBegin(object sender, RenderBeginEventArgs args)
        {
            var viewModel = ViewModel;
            args.ParameterValues["rpFacilityId"] = viewModel.AppContext.CurrentDivision.ID;
            args.ParameterValues["rpUserId"] = viewModel.AppContext.CurrentUser.Id;
            args.ParameterValues["rpAppointments"] = viewModel.Appointments.ToArray();
            args.ParameterValues["rpClinics"] = viewModel.Clinics.ToArray();
            if (viewModel.WaitingListPriorities != null)
            {
                args.ParameterValues["rpPriorities"] = viewModel.WaitingListPriorities.ToArray();
            }

            foreach (var reportParam in viewModel.ReportItem.ReportParam)
            {
                args.ParameterValues[reportParam.Key] = reportParam.Value;
            }
        }
    }
}
