/*
 * Binds the patient profile report data service in Ninject, then creates a Registration report
 * section for three registration roles and lists two coverage reports in it as PDF exports.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure;
using Brinotec.Modules.PatientProfile.Reports.Services;
using Ninject;
using Ninject.Modules;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// Binds the report data service and lists the coverage reports in the Registration section.
    /// </summary>
    public class ReportsModule : NinjectModule
    {
        /// <summary>
        /// Yields the role names that may open the Registration section; each enumeration produces
        /// the same three.
        /// </summary>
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
            Bind<IPatientProfileDataService>().To<PatientProfileDataService>();

            // The routing service must already be resolvable from the kernel when this module
            // loads.
            var reportingService = Kernel.Get<IReportRoutingService>();
            // Both reports below are filed under the section returned here, so this call comes
            // first.
            var registrationSection = reportingService.AddSection("Registration", RegistrationRoles);
            reportingService.Add("Insurance Enrollment Report", registrationSection, typeof(InsuranceEnrollmentReport), ReportExportType.Pdf);
            reportingService.Add("Patients by Age and Coverage Report", registrationSection, typeof(YNGReport), ReportExportType.Pdf);
        }
    }
}
