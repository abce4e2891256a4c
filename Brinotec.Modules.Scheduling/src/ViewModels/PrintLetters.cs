/*
 * Opens scheduling reports in a report-viewer popup. PrintLetter turns a PrintLetterType into a
 * viewer title and a one-letter letter code, or into the future-appointment report, and
 * ShowWaitingListReport opens the clinic waiting list. Each path builds a ReportItem that names
 * the report class by assembly-qualified type name, sets string parameters and print export, and
 * then asks the injected PopupUseCaseService to open SchedulingReportViewer with that item
 * followed by extra arguments.
 */
using System;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Views;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// The popup service is received through the constructor and is the only dependency, so one
    /// instance can open any number of reports.
    /// </summary>
    public class PrintLetters
    {
        public PopupUseCaseService PopupUseCaseService { get; set; }

        public PrintLetters(PopupUseCaseService popupUseCaseService)
        {
            this.PopupUseCaseService = popupUseCaseService;
        }

        /// <summary>
        /// Only patientHrn reaches the letter reports; patientName is used only by the
        /// future-appointment report.
        /// </summary>
        public void PrintLetter(string appointmentId, PrintLetterType letterType, string patientName, string patientHrn)
        {
            switch (letterType)
            {
                case PrintLetterType.PreAppointment:
                    // The letter codes P, N, C and A match the codes LetterEditViewModel allows
                    // for letter types; for example, NoShow opens "Print No-Show Letter" with
                    // rpLetterType "N".
                    ShowLetterReport("Print Pre-Appointment Letter", "P", ReportExportType.Print, appointmentId, patientHrn);
                    break;
                case PrintLetterType.NoShow:
                    ShowLetterReport("Print No-Show Letter", "N", ReportExportType.Print, appointmentId,patientHrn);
                    break;
                case PrintLetterType.CancelledByClinic:
                    ShowLetterReport("Print Clinic Cancelled Letter", "C", ReportExportType.Print, appointmentId,patientHrn);
                    break;
                case PrintLetterType.CancelledByPatient:
                    ShowLetterReport("Print Patient Cancelled Letter", "A", ReportExportType.Print, appointmentId, patientHrn);
                    break;
                case PrintLetterType.FutureAppointment:
                    ShowFutureAppointment(ReportExportType.Print,appointmentId,patientName,patientHrn);
                    break;
                // Any other enum value opens nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// All four letter kinds share one report class and differ only in the rpLetterType
        /// parameter and the viewer title.
        /// </summary>
        private void ShowLetterReport(string name, string letterType, ReportExportType exports, string appointmentId,
                                      string patientHrn)
        {
            // The report type is named by its assembly-qualified string, so renaming the class or
            // assembly breaks report loading without a compile error.
            var briefDetailReport = new ReportItem
            {
                Name = name,
                ReportName = "Brinotec.Modules.Scheduling.Reports.PrintApptLettersReport, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ReportParam = new[] { new ReportParam("rpLetterType", letterType), new ReportParam("rpPatientHrn", patientHrn) },
                ExportType = exports
            };

            // Show report viewer
            PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", new object[]
                                                                                                     {
                                                                                                    briefDetailReport, new []{ appointmentId }
                                                                                                     });
        }

        private void ShowFutureAppointment(ReportExportType exports, string appointmentId, string patientName,
                                      string patientHrn)
        {
            // The appointmentId argument is passed as the report's PatientId parameter, and the
            // viewer receives it as a plain string rather than inside an array as ShowLetterReport
            // passes it.
            var briefDetailReport = new ReportItem
                                    {
                                        Name = "Future Appointment List",
                                        ReportName = "Brinotec.Modules.Scheduling.Reports.PatientAppointmentList, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                                        ReportParam = new[] { new ReportParam("PatientId", appointmentId), new ReportParam("rpReportName", "Future Appointment List"), new ReportParam("PatientName", patientName), new ReportParam("PatientHrcn", patientHrn) },
                                        ExportType = exports
                                    };

            // Show report viewer
            PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", new object[]
                                                                                                     {
                                                                                                         briefDetailReport, appointmentId
                                                                                                     });
        }

        /// <summary>
        /// The clinic id goes to the viewer inside a one-element array, followed by a fixed array
        /// of three string values.
        /// </summary>
        public void ShowWaitingListReport(string clinicId)
        {
            // DateTime.MinValue and MaxValue make the date range unbounded; their short-date text
            // follows the current culture. The boolean flags go in as the strings "False".
            var briefDetailReport = new ReportItem
            {
                Name = "Clinic Waiting List Report",
                ReportName = "Brinotec.Modules.Scheduling.Reports.WaitingListReport, Brinotec.Modules.Scheduling.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                ReportParam = new[]
                                {
                                    new ReportParam("rpStartDate", DateTime.MinValue.ToShortDateString()),
                                    new ReportParam("rpEndDate", DateTime.MaxValue.ToShortDateString()),
                                    new ReportParam("rpShowParameters", false.ToString()),
                                    new ReportParam("rpShowResolved", false.ToString()),
                                    new ReportParam("rpPatientId", "-1"),
                                    new ReportParam("rpReportName", "Waiting List Report"),
                                    
                                },
                ExportType = ReportExportType.Print,
                Section = new ReportSection { Name = "WaitingList" }
            };

            // Show report viewer
            PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", new object[]
                                                                                                     {
                                                                                                         briefDetailReport, new[]{clinicId},new[]{"1", "2", "3"}
                                                                                                     });
        }
    }
}
