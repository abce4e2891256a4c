/*
 * Keeps report sections with their allowed roles, plus the reports registered under each section,
 * and returns the reports a caller's roles may see. A section must be created through AddSection
 * before reports are added to it, and GetReports filters by section roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;

namespace Brinotec.Infrastructure
{
    public class ReportRoutingService : IReportRoutingService
    {
        private readonly List<ReportItem> routingTable;
        private readonly List<ReportSection> sections;

        public ReportRoutingService()
        {
			routingTable = new List<ReportItem>();
            sections = new List<ReportSection>();
        }

        public ReportSection AddSection(string sectionName, IEnumerable<string> roles)
        {
            // An existing section with this name is reused, and its roles are merged by Union
            // without duplicates: roles {Admin} plus {Admin, Billing} give {Admin, Billing}. The
            // section is appended on every call, so a name used twice appears twice in the list.
            var result = sections.FirstOrDefault(x => x.Name == sectionName) ?? new ReportSection {Name = sectionName};
            sections.Add(result);
            result.Roles = result.Roles.Union(roles).ToList();
            return result;
        }

		public void Add(string descrption, ReportSection sectionName, Type reportType, ReportExportType exportType, params ReportParam[] reportParams)
		{
		    // The section must already be in the list, as List.Contains judges it. Otherwise
		    // ApplicationException is thrown and nothing is added.
		    if (!sections.Contains(sectionName))
		    {
		        throw new ApplicationException("Report Section is not available");
		    }

			routingTable.Add(new ReportItem
						 {
							 Name = descrption,
							 Section = sectionName,
							 ReportName = reportType.AssemblyQualifiedName,
							 ExportType = exportType,
							 ReportParam = reportParams,
						     Roles = null
						 });
		}

        public void Add(string descrption, ReportSection sectionName, Type reportType, ReportExportType exportType, List<string> roles, params ReportParam[] reportParams)
        {
            if (!sections.Contains(sectionName))
            {
                throw new ApplicationException("Report Section is not available");
            }

            routingTable.Add(new ReportItem
            {
                Name = descrption,
                Section = sectionName,
                ReportName = reportType.AssemblyQualifiedName,
                ExportType = exportType,
                ReportParam = reportParams,
                Roles = roles
            });
        }

        public List<ReportItem> GetReports(IEnumerable<string> roles)
        {
            // Visibility is decided by section roles alone; a report's own Roles are not
            // consulted. With sections A {Admin} and B {Billing}, roles [Billing] return only B's
            // reports, and Distinct keeps repeated section entries from repeating reports.
            var query = sections.FindAll(x => x.Roles.Any(r => roles.Contains(r))).Select(z => z.Name).Distinct();
            return routingTable.Where(x => query.Contains(x.Section.Name)).ToList();
        }
    }
}
