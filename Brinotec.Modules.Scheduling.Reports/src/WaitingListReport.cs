/*
 * Lists waiting list entries for the chosen clinics. The constructor declares the parameters and
 * binds them to GetWaitingList. That method builds the query text step by step, adding a clause
 * and its values only for the filters that are set. Rows come out ordered by clinic, priority and
 * date added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brinotec.Common.Reports;
using Telerik.Reporting;

namespace Brinotec.Modules.Scheduling.Reports
{
    /// <summary>
    /// The waiting list entries of the chosen clinics, by clinic and priority: those added from the start date through
    /// the end date, of the chosen priorities, of one patient unless rpPatientId is "-1", and still open unless
    /// rpShowResolved is set.
    /// </summary>
    public class WaitingListReport : ListReport
    {
        public WaitingListReport()
            : base(typeof(UtilityFunctions), "Waiting List Report", typeof(WaitingListReport), "GetWaitingList", "ClinicName", "PatientName", "Priority", "DateAdded", "RecallDate", "DateRemoved", "Reason", "Comments")
        {
            ReportParameters.Add(AppointmentsReport.ClinicsParameter());
            // Marked multi-value, so several priorities can be chosen at once.
            AddParameter("rpPriorities", ReportParameterType.String, null, true).MultiValue = true;
            AddParameter("rpStartDate", ReportParameterType.DateTime, null, true);
            AddParameter("rpEndDate", ReportParameterType.DateTime, null, true);
            AddParameter("rpShowResolved", ReportParameterType.Boolean, false, true);
            // The default -1 stands for all patients; GetWaitingList adds no patient filter for
            // it.
            AddParameter("rpPatientId", ReportParameterType.String, "-1");
            Bind("clinics", typeof(object), "= Parameters.rpClinics.Value");
            Bind("priorities", typeof(object), "= Parameters.rpPriorities.Value");
            Bind("fromDate", typeof(DateTime?), "= Parameters.rpStartDate.Value");
            Bind("toDate", typeof(DateTime?), "= Parameters.rpEndDate.Value");
            Bind("showResolved", typeof(bool), "= Parameters.rpShowResolved.Value");
            Bind("patientId", typeof(string), "= Parameters.rpPatientId.Value");
        }

        /// <summary>
        /// No priorities or dates mean any.
        /// </summary>
        public static IDataAdapter GetWaitingList(object clinics, object priorities, DateTime? fromDate, DateTime? toDate, bool showResolved, string patientId)
        {
            // Collects the values for the ? markers. Select takes them as one list, so every
            // clause below appends its values in the same order its markers appear in the query.
            var values = new List<object>();
            var query = "select (select Name from BMW.hospital_location where IEN = CLINIC) as ClinicName, (select Name from BMW.Va_Patient where IEN = PATIENT) as PatientName, " +
                        "PRIORITY as Priority, DATE_ADDED_TO_LIST as DateAdded, RECALL_DATE as RecallDate, DATE_REMOVED_FROM_LIST as DateRemoved, " +
                        "REASON_ADDED_TO_LIST as Reason, COMMENTS as Comments from BMW_BSF_VW.BSDX_WAITING_LIST_VIEW where CLINIC in (" + Markers(values, clinics) + ")";
            // A null priorities value or an empty array means no priority filter. Any other value,
            // including a single non-array value, is handed to Markers.
            if (priorities != null && (!(priorities is object[]) || ((object[])priorities).Length > 0))
            {
                query += " and PRIORITY in (" + Markers(values, priorities) + ")";
            }
            if (fromDate.HasValue)
            {
                query += " and DATE_ADDED_TO_LIST >= ?";
                // Only the date part is used, so a fromDate with a time of 15:30 compares from
                // midnight of that day; toDate is cut the same way.
                values.Add(fromDate.Value.Date);
            }
            if (toDate.HasValue)
            {
                query += " and DATE_ADDED_TO_LIST <= ?";
                values.Add(toDate.Value.Date);
            }
            if (!showResolved)
            {
                // Open entries are those with no removal date.
                query += " and DATE_REMOVED_FROM_LIST is null";
            }
            // A null, empty or -1 patient id leaves every patient in.
            if (!string.IsNullOrEmpty(patientId) && patientId != "-1")
            {
                query += " and PATIENT = ?";
                values.Add(patientId);
            }
            // The ordering is added last, after every filter clause.
            return Select(ReportsContainerProvider.Instance.GetUnitOfWork(), query + " order by CLINIC, PRIORITY, DATE_ADDED_TO_LIST", values);
        }
    }
}
