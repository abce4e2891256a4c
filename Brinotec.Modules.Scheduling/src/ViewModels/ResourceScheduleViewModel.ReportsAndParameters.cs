using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;

using Brinotec.Client.Infrastructure;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.ExtensionMethods;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Views;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Scheduling scheduler view model.
    /// </summary>
    public partial class ResourceScheduleViewModel : ScheduleViewModelBase
    {
        /// <summary>
        /// Executes the print wellness handout.
        /// </summary>
        /// <param name="e">The RadRoutedEventArgs.</param>
        public void ExecutePrintWellnessHandoutReportCommand(RadRoutedEventArgs e)
        {
            // The clicked submenu item is the original source; the menu it belongs to is the
            // source, and only the latter leads back to the schedule view.
            var originalSourceMenuItem = e.OriginalSource as RadMenuItem;
            var sourceMenuItem = e.Source as RadMenuItem;

            if (sourceMenuItem == null)
            {
                return;
            }

            if (!(sourceMenuItem.Menu is RadContextMenu menu))
            {
                return;
            }

            var radScheduleView = menu.UIElement as RadScheduleView;

            if (radScheduleView == null)
            {
                return;
            }

            var appointment = radScheduleView.SelectedAppointment as ScheduleViewAppointment;

            // This check comes after the appointment lookup and also requires an appointment,
            // since the handout below dereferences it for the patient id.
            if (originalSourceMenuItem is null || appointment == null)
            {
                return;
            }

            //selected health topic
            if (originalSourceMenuItem.Header is SubReportItem subReport)
            {
                //create listing of specific report to run
                ReportItem report = new() {
                    Name = subReport.Name,
                    ReportName = subReport.ReportName,
                    ReportParam = new[]
                        {
                            new ReportParam("rpReportType", subReport.ReportType),
                            new ReportParam("PatientId", appointment.AppointmentData.Patient.ID),
                        }
                };

                //this is where we set up the logic to display the report
                PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", report, new[] { appointment });
            }
        }

        /// <summary>
        /// Gets or sets the print routing slip report command.
        /// </summary>
        /// <value>The print routing slip report command.</value>
        public ICommand PrintRoutingSlipReportCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Determines whether [can execute print routing slip report command] [the specified obj].
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns><c>true</c> if [can execute print routing slip report command] [the specified obj]; otherwise, <c>false</c>.</returns>
        private static bool CanExecutePrintRoutingSlipReportCommand(object obj)
        {
            // Routing slips need an appointment as the command parameter; any other object
            // disables the command.
            return obj is ScheduleViewAppointment;
        }

        /// <summary>
        /// Executes the print routing slip report command.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public void ExecutePrintRoutingSlipReportCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            string patientId = string.Empty;
            var patientHrcn = string.Empty;
            var patientName = string.Empty;

            if (appointment != null)
            {
                // Patient details are read only when both the appointment data and its patient
                // exist; otherwise they stay empty strings.
                if (appointment.AppointmentData is { Patient: { } })
                {
                    patientId = appointment.AppointmentData.Patient.ID;
                    patientHrcn = appointment.AppointmentData.Patient.HealthRecordNumber;
                    patientName = appointment.AppointmentData.Patient.Name;
                }

                // An empty patient id means no slip is opened, so appointments without a patient
                // do nothing.
                if (!string.IsNullOrEmpty(patientId))
                {
                    ReportItem list = new() {
                        Name = "Patient Routing Slip",
                        ReportName = "Brinotec.Modules.PatientProfile.Reports.PatientRoutingSlip, Brinotec.Modules.PatientProfile.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                        ReportParam = new[]
                            {
                                new ReportParam("PatientId", patientId),
                                new ReportParam("PatientName", patientName),
                                new ReportParam("PatientHrcn", patientHrcn),
                                new ReportParam("rpReportName", "Patient Routing Slip"),
                            }
                    };

                    PopupUseCaseService.OpenChildUseCase<SchedulingReportViewer>("SchedulingReportViewer", list);
                }
            }
        }

        /// <summary>
        /// Gets or sets the set remote patient context command.
        /// </summary>
        /// <value>The set remote patient context command.</value>
        public ICommand SetRemotePatientContextCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Determine whether the update context can be executed.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        /// <returns>
        /// True if data exists to execute the command otherwise false.
        /// </returns>
        private static bool CanExecuteSetRemotePatientContextCommand(object obj)
        {
            // The remote context can only be set from an appointment parameter.
            return obj is ScheduleViewAppointment;
        }

        /// <summary>
        /// Executes the set patient context command.
        /// </summary>
        /// <param name="obj">The obj.</param>
        public void ExecuteSetRemotePatientContextCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            string patientId = string.Empty;

            if (appointment != null)
            {
                if (appointment.AppointmentData is { Patient: { } })
                {
                    patientId = appointment.AppointmentData.Patient.ID;
                }

                if (!string.IsNullOrEmpty(patientId))
                {
                    // The query result is ignored; completion only clears the busy flag, which
                    // this method does not set.
                    DataQueryService.GetData<string, string>("RemotePatientContext", patientId).Subscribe(
                        slots => { },
                        () => IsBusy = false);
                }
            }
        }

        /// <summary>
        /// Gets the parameters for slot.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <param name="clinicParameters">The clinic parameters.</param>
        /// <param name="resourceParameters">The resource parameters.</param>
        private void GetParametersForSlot(Slot slot, out ClinicParameters clinicParameters, out SchedulingResourceAccess resourceParameters)
        {
            // The slot's first resource decides both lookups; First throws when the slot has no
            // resources.
            var resource = slot.Resources.First();
            // Resources are matched by their combined id against the resource name; no match
            // leaves null.
            resourceParameters = State.Resources.FirstOrDefault(x => x.Resource.CombinedId == resource.ResourceName);
            var parameters = State.Parameters.FirstOrDefault(x => x.CombinedId == resource.ResourceName);
            // Clinic parameters are null when no parameter set matches the resource.
            clinicParameters = parameters is { } ? parameters.ClinicParameters : null;
        }

        /// <summary>
        /// Gets the parameters for appointment.
        /// </summary>
        /// <param name="appointment">The appointment.</param>
        /// <param name="resourceAccess">The resource access.</param>
        private void GetParametersForAppointment(ScheduleViewAppointment appointment, out SchedulingResourceAccess resourceAccess)
        {
            // An appointment without resources yields a null resource access rather than an
            // exception.
            var resource = appointment.Resources.FirstOrDefault();
            resourceAccess = resource is { } ?
                State.Resources.FirstOrDefault(
                    x => x.Resource.CombinedId == resource.ResourceName)
                : null;
        }
    }
}
