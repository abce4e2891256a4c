/*
 * Plugs the patient insurance reports in when Ninject loads the module. It hands the kernel to
 * ReportsContainerProvider, then registers the prior authorizations report under a Registration
 * section through the report routing service.
 */
using System.Collections;
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Ninject;
using Ninject.Modules;
using Telerik.Reporting;

namespace Brinotec.Modules.PatientInsurance.Reports
{
    public class ReportsModule : NinjectModule
    {
        private IEnumerable<string> RegistrationRoles
        {
            get
            {
                yield return "RegistrationViewOnly";
                yield return "RegistrationSupervisor";
                yield return "RegistrationClerk";
            }
        }

        public override void Load()
        {
            // This must run before the reports use the provider, because every provider lookup
            // goes through this kernel.
            ReportsContainerProvider.Instance.Container = this.Kernel;

            var reportingService = Kernel.Get<IReportRoutingService>();

            var registrationSection = reportingService.AddSection("Registration", RegistrationRoles);

            reportingService.Add("Prior Authorizations Report", registrationSection, typeof(PriorAuthorizationReport),
                ReportExportType.Excel | ReportExportType.Pdf);
        }
    }
}
