using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Adt.Reports
{
    /// <summary>
    /// The patients currently admitted at the facility, by ward and room-bed, as the operators look them up.
    /// </summary>
    public class OperatorsInpatientList : ListReport
    {
        public OperatorsInpatientList()
            : this("Operators' Inpatient List")
        {
        }

        protected OperatorsInpatientList(string name)
            : base(typeof(UserFunctions), name, typeof(OperatorsInpatientList), "GetInpatients", "Ward", "RoomBed", "PatientName", "AdmissionDate", "Specialty", "Diagnosis")
        {
            Bind("facilityId", typeof(string), "= Parameters.rpFacilityId.Value");
        }

        /// <summary>
        /// The open stays (CURRENT_INPATIENT_ADMISSION) whose current ward belongs to the facility, only on the given
        /// wards (ids) when these are given.
        /// </summary>
        public static IDataAdapter GetInpatients(string facilityId, object wards = null)
        {
            var values = new List<object> { facilityId };
            var query = "select WL.NAME as Ward, RB.NAME as RoomBed, P.NAME as PatientName, C.ADMISSION_DATE_TIME as AdmissionDate, " +
                        "(select NAME from BMW.FACILITY_TREATING_SPECIALTY where IEN = C.CURRENT_FACILITY_TREATING_SPECIALTY) as Specialty, C.DIAGNOSIS as Diagnosis " +
                        "from BMW.CURRENT_INPATIENT_ADMISSION C join BMW.Va_Patient P on P.IEN = C.PATIENT join BMW.Ward_Location WL on WL.IEN = C.CURRENT_WARD_LOCATION " +
                        "join BMW.MEdical_Center_Division MCD on MCD.IEN = WL.DIVISION left outer join BMW.ROOMBED RB on RB.IEN = C.CURRENT_ROOM_BED " +
                        "where MCD.INSTITUTION_FILE_POINTER = ?";
            if (wards != null)
            {
                query += " and WL.IEN in (" + Markers(values, wards) + ")";
            }
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), query + " order by WL.NAME, RB.NAME, P.NAME", values);
        }
    }
}
