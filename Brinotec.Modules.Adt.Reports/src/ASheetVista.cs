/*
 * Builds the A-sheet list report. The base constructor is given the data method GetASheet and the
 * column names it returns. The parameters rpAdmissionId and rpPatientId, plus rpFacilityId, are
 * bound to that method's arguments. GetASheet runs one SQL query that returns a single row per
 * admission.
 */
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The A-sheet of an admission: the patient, the chart number at the facility, the admission and its ward,
    /// room-bed, treating specialty and providers, and the discharge date once there is one.
    /// </summary>
    public class ASheetVista : ListReport
    {
        /// <summary>
        /// The column names listed here are the aliases in GetASheet's select list, and they must
        /// stay equal to them.
        /// </summary>
        public ASheetVista()
            : base(typeof(UserFunctions), "Print A-Sheet", typeof(ASheetVista), "GetASheet", "PatientName", "Hrcn", "DateOfBirth", "AdmissionDate", "Ward", "RoomBed", "Specialty",
                   "AdmittingProvider", "AttendingPhysician", "Diagnosis", "DischargeDate")
        {
            AddParameter("rpAdmissionId", ReportParameterType.String, null);
            AddParameter("rpPatientId", ReportParameterType.String, null);
            // The three bindings match GetASheet's parameters by name; rpFacilityId is not added
            // here, so the report must already have a parameter of that name.
            Bind("admissionId", typeof(string), "= Parameters.rpAdmissionId.Value");
            Bind("patientId", typeof(string), "= Parameters.rpPatientId.Value");
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
        }

        /// <summary>
        /// The admission movement of the patient, with the provider and specialty movement made with it.
        /// </summary>
        public static IDataAdapter GetASheet(string admissionId, string patientId, string facilityId)
        {
            // The order follows the ? marks in the SQL: facilityId is the first, inside the Hrcn
            // subquery, then A.IEN, then A.PATIENT.
            var values = new List<object> { facilityId, admissionId, patientId };
            // A.TRANSACTION_02 = 1 picks the movement itself. S is the movement with
            // TRANSACTION_02 = 6 tied to it by both ADMISSIONCHECKIN_MOVEMENT and
            // RELATED_PHYSICAL_MOVEMENT. The joins to ward, room-bed and S are outer joins, so a
            // missing one leaves nulls rather than dropping the row. Each scalar subquery must
            // find at most one row.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), "select P.NAME as PatientName, (select HEALTH_RECORD_NO_ from BMW.health_record_no__9000001c9000001_41 where PATIENT = A.PATIENT and HEALTH_RECORD_FAC = ?) as Hrcn, " +
                          "P.DATE_OF_BIRTH as DateOfBirth, A.DATETIME as AdmissionDate, WL.NAME as Ward, RB.NAME as RoomBed, " +
                          "(select NAME from BMW.FACILITY_TREATING_SPECIALTY where IEN = S.FACILITY_TREATING_SPECIALTY) as Specialty, " +
                          "(select NAME from BMW.NEW_PERSON where IEN = S.ADMITTING_PROVIDER) as AdmittingProvider, " +
                          "(select NAME from BMW.NEW_PERSON where IEN = S.ATTENDING_PHYSICIAN) as AttendingPhysician, A.DIAGNOSIS as Diagnosis, " +
                          "A.DISCHARGECHECKOUT_MOVEMENT_DATETIME as DischargeDate from BMW.PATIENT_MOVEMENT A join BMW.Va_Patient P on P.IEN = A.PATIENT " +
                          "left outer join BMW.Ward_Location WL on WL.IEN = A.WARD_LOCATION left outer join BMW.ROOMBED RB on RB.IEN = A.ROOMBED " +
                          "left outer join BMW.PATIENT_MOVEMENT S on S.ADMISSIONCHECKIN_MOVEMENT = A.IEN and S.TRANSACTION_02 = 6 and S.RELATED_PHYSICAL_MOVEMENT = A.IEN " +
                          "where A.IEN = ? and A.PATIENT = ? and A.TRANSACTION_02 = 1", values);
        }
    }
}
