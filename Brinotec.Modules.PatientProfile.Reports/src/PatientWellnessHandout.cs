/*
 * Produces the heading data for a patient wellness handout: the chosen handout type's name with
 * the patient's name, birth date and sex. The constructor binds PatientId and rpReportType to
 * GetWellnessHandout, which returns an adapter over a single query.
 */
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Brinotec.Modules.PatientInsurance.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.PatientProfile.Reports
{
    /// <summary>
    /// The patient wellness handout of the type chosen in rpReportType (a health summary PWH type) for a patient.
    /// </summary>
    public class PatientWellnessHandout : ListReport
    {
        public PatientWellnessHandout()
            : base(typeof(ProfileUserFunctions), "Patient Wellness Handout", typeof(PatientWellnessHandout), "GetWellnessHandout", "HandoutType", "Name", "DateOfBirth", "Sex")
        {
            AddParameter("PatientId", ReportParameterType.String, null);
            AddParameter("PatientName", ReportParameterType.String, null);
            AddParameter("rpReportType", ReportParameterType.String, null);
            Bind("patientId", typeof(string), "= Parameters.PatientId.Value");
            Bind("handoutType", typeof(string), "= Parameters.rpReportType.Value");
        }

        public static IDataAdapter GetWellnessHandout(string patientId, string handoutType)
        {
            // The order matters because the first ? sits in the handout-type subquery and the
            // second is the ROWID filter, so handoutType must come before patientId.
            var values = new List<object> { handoutType, patientId };
            // An unknown handout type still returns the patient's row with a null HandoutType,
            // while an unknown patient returns no rows at all.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select (select NAME from BMW.HEALTH_SUMMARY_PWH_TYPE where IEN = ?) as HandoutType, pdv.NAME as Name, pdv.DATE_OF_BIRTH as DateOfBirth, " +
                          "pdv.SEX as Sex from BMW_BSF_VW.AG_PATIENT_DEMOGRAPHICS_VIEW pdv where pdv.ROWID = ?", values);
        }
    }
}
