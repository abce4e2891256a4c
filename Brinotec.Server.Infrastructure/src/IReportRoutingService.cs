/*
 * Declares role-bound report sections, report registration with type, export type and parameters,
 * and report retrieval by roles.
 */
using Brinotec.Common.Models;
using System;
using System.Collections.Generic;

namespace Brinotec.Infrastructure
{
    public interface IReportRoutingService
    {
        ReportSection AddSection(string sectionName, IEnumerable<string> roles);
        void Add(string reportName, ReportSection sectionName, Type reportType, ReportExportType exportType, params ReportParam[] reportParams);
        /// <summary>
        /// Differs from the other Add by taking a role list before the parameter array.
        /// </summary>
        void Add(string descrption, ReportSection sectionName, Type reportType, ReportExportType exportType, List<string> role, params ReportParam[] reportParams);
        List<ReportItem> GetReports(IEnumerable<string> roles);
    }
}
