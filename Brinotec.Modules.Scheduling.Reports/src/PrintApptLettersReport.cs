/*
 * Supplies data to the appointment-letter report defined alongside it: the report's appointments
 * data source calls GetAppointments with the rpAppointments, rpLetterType and rpClinicId
 * parameters, and the font-size picker calls GetFontSizeList. GetAppointments returns an adapter
 * over one of two queries: a single sample row for a given clinic, or the real appointment rows
 * for the passed keys. The report then groups these rows by PatientId, so each patient gets one
 * letter. Text boxes pick an 11, 13 or 14 point font by matching rpFontSize against the Size
 * values listed here.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using InterSystems.Data.CacheClient;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Util;
using Telerik.Reporting;
using Telerik.Reporting.Drawing;


namespace Brinotec.Modules.Scheduling.Reports
{
    public partial class PrintApptLettersReport : Telerik.Reporting.Report
    {
        public PrintApptLettersReport()
        {
            //
            // Required for telerik Reporting designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// When clinicId is non-empty, appointments is ignored and one row for that clinic is
        /// produced, dated today, with patient id 0. Otherwise appointments drives the filter. The
        /// letterType code chooses which clinic letter column is read.
        /// </summary>
        public IDataAdapter GetAppointments(Object appointments, string letterType, string clinicId)
        {
            using (ReportUnitOfWork m_UnitOfWork = ReportsContainerProvider.Instance.GetUnitOfWork())
            {
                var connection = m_UnitOfWork.StartSession();

                // The multi-value parameter must arrive as an object array; any other type makes
                // this cast throw, and the second branch also needs it to be non-null.
                var strArray = (object[]) appointments;
                var isPatients = false;
                var sqlBuilder = new StringBuilder();
                var parameterValues = new List<object>();
                if (!string.IsNullOrEmpty(clinicId)) //dummy report
                {
                    var today = DateTime.Today.Date;
                    var todayInternal = today.ToInternal(false);
                    sqlBuilder.AppendFormat(
                        "Select IEN as ClinicId, Name as ClinicName, '{0}' as AppointmentDate, 'JOHN,DOE' as PatientName, 0 as PatientId , ",
                        todayInternal);

                    // N, C, P and A each select a different letter column; any other code selects
                    // an empty string literal instead.
                    switch (letterType)
                    {
                        case "N":
                            sqlBuilder.Append("NO_SHOW_LETTER");
                            break;
                        case "C":
                            sqlBuilder.Append("CLINIC_CANCELLATION_LETTER");
                            break;
                        case "P":
                            sqlBuilder.Append("PREAPPOINTMENT_LETTER");
                            break;
                        case "A":
                            sqlBuilder.Append("APPT__CANCELLATION_LETTER");
                            break;
                        default:
                            sqlBuilder.Append("''");
                            break;
                    }

                    sqlBuilder.Append(" from BMW.hospital_location where 1=1");
                    sqlBuilder.Append(" and IEN=?");
                    parameterValues.Add(clinicId);
                }
                else
                {
                    sqlBuilder.Append(
                        "select RowId, (Select Name from BMW.hospital_location where ien=Clinic) as ClinicName, (Select ");

                    switch (letterType)
                    {
                        case "N":
                            sqlBuilder.Append("NO_SHOW_LETTER");
                            break;
                        case "C":
                            sqlBuilder.Append("CLINIC_CANCELLATION_LETTER");
                            break;
                        case "P":
                            sqlBuilder.Append("PREAPPOINTMENT_LETTER");
                            break;
                        case "A":
                            sqlBuilder.Append("APPT__CANCELLATION_LETTER");
                            break;
                        default:
                            sqlBuilder.Append("''");
                            break;
                    }

                    // Clinic name, letter text and patient name come from correlated subqueries
                    // keyed on the appointment's clinic and patient.
                    sqlBuilder.Append(
                        " from BMW.hospital_location where ien=Clinic) as letterId, CLINIC as clinicId, APPOINTMENT_DATE_TIME as AppointmentDate, (Select Name from BMW.Va_Patient where IEN=PATIENT) as PatientName, PATIENT as PatientId, CURRENT_STATUS as Status from BMW_BSF_VW.BSDX_APPOINTMENT_VIEW where 1=1");

                    // If any single key contains "||", every key is treated as an appointment
                    // RowId; otherwise all are treated as patient ids.
                    foreach (var item in strArray)
                    {
                        if (item.ToString().Contains("||"))
                        {
                            isPatients = true;
                        }
                    }

                    if (isPatients)
                    {
                        sqlBuilder.Append(" and RowId in (");
                        foreach (var item in strArray)
                        {
                            sqlBuilder.Append("?,");
                            parameterValues.Add(item.ToString());
                        }
                        // Each key adds "?," so the last comma is dropped before closing; two keys
                        // give "in (?,?)".
                        sqlBuilder.Remove(sqlBuilder.Length - 1, 1);
                        sqlBuilder.Append(")");
                    }
                    else
                    {
                        sqlBuilder.Append(" and PATIENT in (");
                        foreach (var item in strArray)
                        {
                            sqlBuilder.Append("?,");
                            parameterValues.Add(item.ToString());
                        }
                        sqlBuilder.Remove(sqlBuilder.Length - 1, 1);
                        sqlBuilder.Append(")");
                        // Patient-based selection is further limited to appointments from today on
                        // whose status is NON-COUNT, compared as a literal string built from
                        // today's internal date value.
                        sqlBuilder.Append(" and APPOINTMENT_DATE_TIME >= '" +
                                           DateTime.Today.ToInternal(false).ToString().Remove(DateTime.Today.ToInternal(false).ToString().Length - 1, 1) +
                                           "' and Current_Status='NON-COUNT'");
                    }
                }

                var command = new CacheCommand(sqlBuilder.ToString(), connection);
                // Parameters are bound in the order they were added, matching the order of the "?"
                // placeholders; the names p0, p1, … follow that order.
                for (var i = 0; i < parameterValues.Count; i++)
                {
                    command.Parameters.Add(new CacheParameter { ParameterName = "p" + i, Value = parameterValues[i] });
                }

                return new CacheDataAdapter(command);
            }
        }

        /// <summary>
        /// Size is the value stored in rpFontSize, which defaults to 1, and Name is the label shown
        /// in the picker.
        /// </summary>
        public IList<LetterFontSize> GetFontSizeList()
        {
            return new List<LetterFontSize>
                       {
                           new LetterFontSize() {Name = "Normal", Size = 1},
                           new LetterFontSize() {Name = "Medium", Size = 2},
                           new LetterFontSize() {Name = "Large", Size = 3}
                       };
        }
    }

    /// <summary>
    /// Item type for the font-size picker.
    /// </summary>
    public class LetterFontSize
    {
        public string Name { get; set; }
        public double Size { get; set; }
    }
}
