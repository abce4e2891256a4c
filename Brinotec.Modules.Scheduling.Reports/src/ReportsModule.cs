/*
 * Registers the scheduling reports with the report routing service when Ninject loads the module.
 * Load first hands its kernel to ReportsContainerProvider, so report code can later resolve
 * services through the shared provider. It then creates a Scheduling section limited to two roles
 * and adds seven reports under it, each with ReportExportType.All.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Ninject;
using Ninject.Modules;

namespace Brinotec.Modules.Scheduling.Reports
{
    public class ReportsModule : NinjectModule
    {
        /// <summary>
        /// Built with yield, so the two roles are produced again on each enumeration. Load passes
        /// them to AddSection once.
        /// </summary>
        private IEnumerable<string> SchedulingRoles
        {
            get
            {
                yield return "SchedulingClerk";
                yield return "SchedulingSupervisor";
            }
        }

        public override void Load()
        {

            // This must run before any call to ReportsContainerProvider.GetUnitOfWork, which
            // resolves the facility configuration service from this kernel.
            ReportsContainerProvider.Instance.Container = this.Kernel;

            var routingService = Kernel.Get<IReportRoutingService>();

            var scheduling = routingService.AddSection("Scheduling", SchedulingRoles);

            // Each entry pairs a display title with a report type under the section that
            // AddSection returned above.
            routingService.Add("Clinic Schedule Report",
                               scheduling,
                               typeof(ClinicScheduleReport),
                               ReportExportType.All);
            routingService.Add("Appointments Report",
                               scheduling,
                               typeof(AppointmentsReport),
                               ReportExportType.All);
            routingService.Add("Waiting List Report",
                               scheduling,
                               typeof(WaitingListReport),
                               ReportExportType.All);
            routingService.Add("Cancel/No-Show Appointments Report",
                               scheduling,
                               typeof(NoShowCancelReport),
                               ReportExportType.All);
            routingService.Add("Clinic Workload Report",
                               scheduling,
                               typeof(ClinicWorkLoadReport),
                               ReportExportType.All);
            routingService.Add("Batch Print Appointment Letters",
                               scheduling,
                               typeof(PrintLettersReport),
                               ReportExportType.All);
            routingService.Add("Third Next Available Appointment Report",
                               scheduling,
                               typeof(NextAvailableAppointmentReport),
                               ReportExportType.All);
        }
    }
}
