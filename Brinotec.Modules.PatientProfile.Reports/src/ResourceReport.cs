/*
 * Builds, in code, a detail-only Telerik report that lists a patient's insurance resources in four
 * columns. The constructor lays out the text boxes and attaches an ObjectDataSource that calls
 * GetResources with patientId and, when filtering by coverage type, with rvellaToType.
 * GetResources reads the insurance data from the profile data service and narrows it by a loose
 * text match on the resource type.
 */
using System;
using System.Collections;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Reports;
using Brinotec.Modules.PatientProfile.Reports.Services;
using Ninject;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// The insurance lines of a patient in the coverage reports: the patient's alternate resources of the coverage
    /// types chosen in rvellaToType (Medicare, Railroad, Medicaid, Private).
    /// </summary>
    public class ResourceReport : Report
    {
        /// <summary>
        /// The public constructor always filters by coverage type; a derived report can pass false
        /// so that coverageTypes is not supplied, GetResources falls back to its null default, and
        /// all resources are returned.
        /// </summary>
        public ResourceReport()
            : this(true)
        {
        }

        protected ResourceReport(bool byCoverageType)
        {
            var detail = new DetailSection { Name = "detail", Height = Unit.Inch(0.2) };
            var fields = new[] { "Type", "Insurer", "PolicyNumber", "Status" };
            // Each field gets a 0.9-inch box placed side by side: Type at 0, Insurer at 0.9,
            // PolicyNumber at 1.8 and Status at 2.7 inches.
            for (var i = 0; i < fields.Length; i++)
            {
                detail.Items.Add(new TextBox
                {
                    Name = fields[i] + "TextBox",
                    Value = "= Fields." + fields[i],
                    Location = new PointU(Unit.Inch(0.9 * i), Unit.Inch(0)),
                    Size = new SizeU(Unit.Inch(0.9), Unit.Inch(0.2))
                });
            }
            Items.Add(detail);

            var resourcesDS = new ObjectDataSource { Name = "ResourcesDS", DataSource = typeof(ResourceReport), DataMember = "GetResources" };
            resourcesDS.Parameters.Add(new ObjectDataSourceParameter("patientId", typeof(long), "= Parameters.patientId.Value"));
            if (byCoverageType)
            {
                resourcesDS.Parameters.Add(new ObjectDataSourceParameter("coverageTypes", typeof(string), "= Parameters.rvellaToType.Value"));
            }
            DataSource = resourcesDS;
            Name = GetType().Name;

            // All three parameters are declared even when byCoverageType is false, and
            // rpCoverageType is not read by the data source.
            ReportParameters.Add(new ReportParameter { Name = "patientId" });
            ReportParameters.Add(new ReportParameter { Name = "rvellaToType" });
            ReportParameters.Add(new ReportParameter { Name = "rpCoverageType" });
        }

        /// <summary>
        /// The patient's alternate resources (IPatientProfileDataService.GetPatientInsuranceData), only those whose type
        /// (e.g. "RAIL ROAD") is named in coverageTypes, spaces and case aside, when these are given.
        /// </summary>
        public static IEnumerable GetResources(long patientId, string coverageTypes = null)
        {
            var service = ReportsContainerProvider.Instance.Get<IPatientProfileDataService>(null);
            // Spaces are removed and case is folded, so "Rail Road, Medicare" becomes
            // "RAILROAD,MEDICARE", which matches a type "RAIL ROAD" squashed the same way.
            var types = (coverageTypes ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
            // When filtering, resources with a null Type are dropped and the rest are kept if
            // their squashed type occurs as a substring of the list; an empty, non-null list keeps
            // only types that squash to empty. ToList runs the query once, when the method is
            // called.
            return service.GetPatientInsuranceData(patientId)
                          .Where(r => coverageTypes == null || (r.Type != null && types.Contains(r.Type.Replace(" ", string.Empty).ToUpperInvariant())))
                          .Select(r => new { r.Type, Insurer = r.Insurer == null ? null : r.Insurer.Name, r.PolicyNumber, r.Status })
                          .ToList();
        }
    }
}
