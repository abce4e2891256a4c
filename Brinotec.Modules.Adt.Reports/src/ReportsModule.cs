/*
 * A Ninject module whose Load hands its kernel to ReportsContainerProvider. It then registers an
 * "ADT" report section and eight PDF reports with the report routing service, limiting some of
 * those reports to role lists.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Brinotec.Infrastructure;
using Brinotec.Common.Models;
using Ninject.Modules;
using Brinotec.Modules.Adt.Shared.Models;
using Ninject;
using Brinotec.Infrastructure.Util;


namespace Brinotec.Modules.Adt.Reports
{
    public class ReportsModule : NinjectModule
    {

        public ReportsModule()
        {
            AdtSupervisor = new List<string>();
            AdtCoderNSupervisor = new List<string>();
        }

        /// <summary>
        /// The roles that can enter the ADT section. The iterator runs again each time the routing
        /// service enumerates it.
        /// </summary>
        private IEnumerable<string> AdtReportsRoles
        {
            get
            {
                yield return "AdtClerk";
                yield return "AdtCoder";
                yield return "AdtSupervisor";
                yield return "AdtNonClinical";
            }
        }

        /// <summary>
        /// Filled in Load with supervisors only.
        /// </summary>
        private List<string> AdtSupervisor { get; set; }

        /// <summary>
        /// Filled in Load with supervisors and coders.
        /// </summary>
        private List<string> AdtCoderNSupervisor { get; set; }

        /// <summary>
        /// The container is assigned before anything else, so later
        /// ReportsContainerProvider.GetUnitOfWork calls can resolve services. The role names are
        /// appended on every Load, so a second Load on the same instance leaves duplicates in both
        /// lists.
        /// </summary>
        public override void Load()
        {
            ReportsContainerProvider.Instance.Container = Kernel;
            IReportRoutingService reporter = Kernel.Get<IReportRoutingService>();
            ReportSection Adt = reporter.AddSection("ADT", AdtReportsRoles);
            AdtSupervisor.Add("AdtSupervisor");
            AdtCoderNSupervisor.Add("AdtSupervisor");
            AdtCoderNSupervisor.Add("AdtCoder");

            // The first two reports pass no role list. The next three are limited to supervisors
            // and coders, and the last three to supervisors only.
            reporter.Add("Operators' Inpatient List", Adt, typeof(OperatorsInpatientList), ReportExportType.PDF);
            reporter.Add("Current Inpatients by Ward/Room Report", Adt, typeof(InPatientByWard), ReportExportType.PDF);
            reporter.Add("Discharges by Date Report", Adt, typeof(DischargesByDate), ReportExportType.PDF, AdtCoderNSupervisor);
            reporter.Add("Inpatient Coding Status Report", Adt, typeof(InpatientCodingStatus), ReportExportType.PDF, AdtCoderNSupervisor);
            reporter.Add("Incomplete Charts by Provider Report", Adt, typeof(IncompleteChartsByProvider), ReportExportType.PDF, AdtCoderNSupervisor);
            reporter.Add("Monthly Report of Inpatient Services", Adt, typeof(InpatientServicesByMonth), ReportExportType.PDF, AdtSupervisor);
            reporter.Add("Range of Dates for Inpatient Services Report", Adt, typeof(InpatientServicesByMonths), ReportExportType.PDF, AdtSupervisor);
            reporter.Add("Admission & Discharge Report", Adt, typeof(AdsReportVista), ReportExportType.PDF, AdtSupervisor);
        }

    }
}
