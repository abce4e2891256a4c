/*
 * Builds a one-patient face sheet as a DataTable for a ListReport. The constructor binds patientId
 * and facilityId from report parameters to GetFaceSheet. GetFaceSheet fetches the face sheet
 * object and the insurance list from the profile data service, and picks the chart number for the
 * requested facility and the first active insurance. It then runs a demographics SQL query and
 * appends the picked values as extra columns on every returned row. The Fields array names the
 * columns the base report lays out, so it has to stay in step with the query aliases plus the five
 * appended columns.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Brinotec.Common.Reports;
using Brinotec.Modules.PatientInsurance.Reports;
using Brinotec.Modules.PatientProfile.Reports.Services;
using Ninject;
using Telerik.Reporting;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// The face sheet of a patient: the demographics, the chart number at the facility and the active insurance, from
    /// IPatientProfileDataService.
    /// </summary>
    public class FaceSheetReportVista : ListReport
    {
        /// <summary>
        /// The first eleven names are the SQL column aliases and the last five are the columns
        /// GetFaceSheet adds, so a rename on either side must be made on both.
        /// </summary>
        private static readonly string[] Fields =
            { "NAME", "DATE_OF_BIRTH", "SEX", "SOCIAL_SECURITY_NUMBER", "ADDRESS_STREET_LINE1", "ADDRESS_CITY", "STATE", "ADDRESS_ZIP_CODE", "ADDRESS_RESIDENCE_PHONE",
              "EMERGENCY_CONTACT_NAME", "EMERGENCY_CONTACT_PHONE_NUMBER", "ChartNumber", "Facility", "InsuranceName", "PolicyNumber", "Subscriber" };

        public FaceSheetReportVista()
            : base(typeof(ProfileUserFunctions), "Face Sheet Report", typeof(FaceSheetReportVista), "GetFaceSheet", Fields)
        {
            AddParameter("PatientId", ReportParameterType.String, null);
            // The string PatientId parameter is passed to GetFaceSheet as a long argument.
            Bind("patientId", typeof(long), "= Parameters.PatientId.Value");
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
        }

        /// <summary>
        /// One row when the patient has a face sheet, none otherwise.
        /// </summary>
        public static DataTable GetFaceSheet(long patientId, string facilityId)
        {
            // facilityId is passed to the service lookup and also used below to match the chart
            // entry.
            var service = ReportsContainerProvider.Instance.Get<IPatientProfileDataService>(facilityId);
            var faceSheet = service.GetPatientFaceSheetData(patientId);
            var table = new DataTable();
            // With no face sheet the result is a table with no columns and no rows, and the
            // demographics query is never run.
            if (faceSheet == null)
            {
                return table;
            }
            // Chart entries with no Facility are skipped, and if several match the facility the
            // first one wins.
            var chart = faceSheet.HealthRecordNumbers.FirstOrDefault(h => h.Facility != null && h.Facility.Id == facilityId);
            // Only the first active insurance row is used; e.g. with rows [inactive A, active B,
            // active C], B is shown.
            var insurance = service.GetPatientInsuranceData(patientId).FirstOrDefault(r => r.Active);
            // Without a matching chart, ChartNumber and Facility stay null; with no active
            // insurance, or one with a null Insurer, InsuranceName is null.
            faceSheet.ChartNumber = chart == null ? null : chart.RecordNumber;
            faceSheet.Facility = chart == null ? null : chart.Facility.Name;
            faceSheet.InsuranceName = insurance == null || insurance.Insurer == null ? null : insurance.Insurer.Name;
            faceSheet.PolicyNumber = insurance == null ? null : insurance.PolicyNumber;

            // The demographics row is selected by ROWID equal to patientId, bound to the single
            // positional ? parameter.
            var demographics = Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select pdv.NAME, pdv.DATE_OF_BIRTH, pdv.SEX, pdv.SOCIAL_SECURITY_NUMBER, pdv.ADDRESS_STREET_LINE1, pdv.ADDRESS_CITY, " +
                                      "st.ABBREVIATION as STATE, pdv.ADDRESS_ZIP_CODE, pdv.ADDRESS_RESIDENCE_PHONE, pdv.EMERGENCY_CONTACT_NAME, pdv.EMERGENCY_CONTACT_PHONE_NUMBER " +
                                      "from BMW_BSF_VW.AG_PATIENT_DEMOGRAPHICS_VIEW pdv left outer join BMW.State st on pdv.ADDRESS_STATE_ID = st.IEN where pdv.ROWID = ?",
                                      new List<object> { patientId });
            var set = new DataSet();
            demographics.Fill(set);
            table = set.Tables[0];
            // The five columns are added after the fill as string columns so each row can carry
            // the face-sheet values; Subscriber is copied as the service returned it, since
            // nothing above sets it.
            foreach (var column in new[] { "ChartNumber", "Facility", "InsuranceName", "PolicyNumber", "Subscriber" })
            {
                table.Columns.Add(column);
            }
            // If the query finds no row, the table keeps its columns but has no rows, even though
            // a face sheet existed.
            foreach (DataRow row in table.Rows)
            {
                row["ChartNumber"] = faceSheet.ChartNumber;
                row["Facility"] = faceSheet.Facility;
                row["InsuranceName"] = faceSheet.InsuranceName;
                row["PolicyNumber"] = faceSheet.PolicyNumber;
                row["Subscriber"] = faceSheet.Subscriber;
            }
            return table;
        }
    }
}
