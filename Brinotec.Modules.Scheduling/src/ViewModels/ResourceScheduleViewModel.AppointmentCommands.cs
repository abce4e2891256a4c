/*
 * Holds the command handlers for the resource schedule. The create and walk-in commands work out
 * the clinic from the first resource's name. They then collect the conflict count, the
 * access-block and holiday slots, the clinic parameters and the user's overbook permissions into
 * an OverbookCheck. Depending on its result they open the schedule-appointment popup, ask for an
 * overbook confirmation, or show an error. Each CanExecute for a status change follows one
 * pattern: it rejects null, in-flight or wrongly placed appointments, then asks ActionCatalog
 * about CanModifyAppointments for the appointment's resource access. The undo handlers confirm
 * with the user, update the local status, send one message and report a failed first response.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;

    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Regions;

    using NLog;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ScheduleView;

    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Common.Messages;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Model;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.Views;
    using ViewNames = Brinotec.Modules.Scheduling.Constants.SchedulingViewNames;

    public partial class ResourceScheduleViewModel : ScheduleViewModelBase
    {
        #region Command Handlers

        /// <summary>
        /// Handles the create command. TryProcessCreateAppointmentParameters turns the command
        /// parameter into the appointment to create plus any copied appointment data. That copied
        /// data is passed on unchanged to the confirmation or the popup.
        /// </summary>
        private void OnCreateAppointment(object obj)
        {
            // A null parameter makes the command do nothing, with no message shown.
            if (obj != null)
            {
                ScheduleViewAppointment newAppointment;
                CopiedAppointmentData copiedAppointmentData;
                if (!TryProcessCreateAppointmentParameters(obj, out newAppointment, out copiedAppointmentData))
                {
                    // If we couldn't process create appointment parameters, then just leave.
                    return;
                }

                // Parsing can succeed and still yield no appointment; that case also exits
                // silently.
                if (newAppointment == null)
                {
                    return;
                }

                // Look for any appointment conflicts
                var resource = newAppointment.Resources.FirstOrDefault();
                // Without a resource no clinic id can be derived, so nothing further is checked or
                // opened.
                if (resource == null)
                {
                    return;
                }

                // The clinic id is the text before the first hyphen in the resource name, so
                // "A1-ROOM2" gives "A1". A name without a hyphen is used whole.
                var clinicId = resource.ResourceName.Split('-')[0];
                // Counts existing appointments at the clinic that overlap the new appointment's
                // time span; this becomes OverbookCheck.Conflicts.
                int numberOfConflicts = GetClinicConflicts(clinicId, newAppointment.Start, newAppointment.End);

                // This may be null when no resource in State matches the clinic. It is handed
                // straight to ActionCatalog.CanExecute for both overbook permissions.
                var parametersAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == clinicId);
                // Takes the first master slot on the same resource whose span contains the start:
                // the start is inclusive and the end exclusive. For example, a 09:00–09:30 slot
                // matches a 09:00 start but not a 09:30 one. If that first match is not an
                // AccessBlockSlot, the cast gives null even when a later slot would be one.
                var accessBlockSlot = MasterSlot.FirstOrDefault(x => x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start && x.End > newAppointment.Start) as AccessBlockSlot;
                // Here the type test sits inside the predicate, so a holiday slot covering the
                // start is found even when another kind of slot comes first in MasterSlot.
                var holidaySlot = MasterSlot.FirstOrDefault(x => x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start && x.End > newAppointment.Start && x is HolidaySlot) as HolidaySlot;
                // -1 stands for no access block and is passed on both as OverbookCheck.Allowed and
                // as NumberOfSlots for the popup.
                int numberOfSlots = accessBlockSlot != null ? accessBlockSlot.NumberOfSlots : -1;
                bool preventAccess = accessBlockSlot != null ? accessBlockSlot.PreventAccess : false;
                // State.Parameters must hold an entry for this clinic, because the result is
                // dereferenced on the next two lines without a null check.
                var parametersClinicParameters = State.Parameters.FirstOrDefault(x => x.ClinicParameters.ID == clinicId);
                int maxOverbooksPerDay = parametersClinicParameters.ClinicParameters.MaxOverbooksPerDay;
                // A holiday slot only counts when ScheduleOnHolidays is anything other than true.
                // With the flag true, holidays do not affect the check.
                var isHoliday = holidaySlot != null && parametersClinicParameters.ClinicParameters.ScheduleOnHolidays != true;

                // Counts the overbooks already on the appointment's calendar day at this clinic;
                // OverbookCheck compares this with MaxOverbooksPerDay.
                var overbookCount = GetOverbookCount(newAppointment.Start.Date, clinicId);

                // The capacity, conflict, holiday and prevent-access inputs and both permissions
                // go into one object. IsOverbookRequired and CanOverbook then make the decision
                // inside OverbookCheck.
                var scheduleVal = new OverbookCheck 
                { 
                    Allowed = numberOfSlots, 
                    Conflicts = numberOfConflicts, 
                    IsPreventAccess = preventAccess, 
                    IsHoliday = isHoliday, 
                    MasterOverbook = ActionCatalog.CanExecute(SchedulingEvents.CanMasterOverbookAppointments, parametersAccess), 
                    Overbook = ActionCatalog.CanExecute(SchedulingEvents.CanOverbookAppointments, parametersAccess),
                    MaxOverbooksPerDay = maxOverbooksPerDay,
                    OverbookCount = overbookCount,
                };

                // When an overbook is needed, the popup is never opened directly from here; it
                // goes through a confirmation or stops at an error.
                if (scheduleVal.IsOverbookRequired())
                {
                    string reason;
                    // reason is filled on both outcomes: it becomes the confirmation text when
                    // overbooking is allowed and the error text when it is not.
                    if (scheduleVal.CanOverbook(out reason))
                    {
                        // The confirmation receives the same clinic, purpose value, slot count and
                        // copied data as the normal path, so the appointment can be scheduled as
                        // an overbook afterwards.
                        ShowCreateConfirmation("Overbook Required", reason, clinicId, "3", numberOfSlots, newAppointment, copiedAppointmentData);
                        return;
                    }

                    // The appointment's ClinicWaitingList is passed along with the error.
                    ShowErrorMessage("Scheduling Error", reason, newAppointment.ClinicWaitingList);
                    return;
                }

                // Normal path: no overbook was required, so Overbook is false.
                var parameters = new ScheduleAppointmentParameters
                    {
                        NewAppointment = newAppointment,
                        ClinicId = clinicId,
                        PurposeOfVisitType = "3",
                        Overbook = false,
                        CopiedAppointmentData = copiedAppointmentData,
                        NumberOfSlots = numberOfSlots,
                    };

                // Opens the scheduling popup as a child use case; the appointment is only built
                // here and is saved from that view.
                PopupUseCaseService.OpenChildUseCase<ScheduleAppointmentView>(ViewNames.ScheduleAppointmentView, parameters);
            }
        }

        /// <summary>
        /// Walk-ins follow the create rules but only for slots whose start falls on today's date. A
        /// slot starting tomorrow or yesterday returns false.
        /// </summary>
        private bool CanExecuteWalkinAppointment(object obj)
        {
            var slot = obj as Slot;
            if (slot == null)
            {
                return false;
            }

            return CanExecuteCreateAppointment(slot) && (DateTime.Today == slot.Start.Date);
        }

        /// <summary>
        /// Builds the appointment straight from the clicked slot rather than from parsed
        /// parameters, then runs the same overbook checks as create. There is never copied data
        /// here.
        /// </summary>
        private void OnWalkinAppointment(object obj)
        {
            var slot = obj as Slot;
            if (slot == null)
            {
                return;
            }

            var newAppointment = new ScheduleViewAppointment
                {
                    Start = slot.Start,
                    End = slot.End,
                };
            // The slot's resources are copied so the clinic id and the master-slot lookups below
            // have a resource to work from.
            newAppointment.Resources.AddRange(slot.Resources);

            var resource = newAppointment.Resources.FirstOrDefault();
            if (resource == null)
            {
                return;
            }

            var clinicId = resource.ResourceName.Split('-')[0];
            int numberOfConflicts = GetClinicConflicts(clinicId, newAppointment.Start, newAppointment.End);

            var parametersAccess = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == clinicId);
            var accessBlockSlot = MasterSlot.FirstOrDefault(x => x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start && x.End > newAppointment.Start) as AccessBlockSlot;
            var holidaySlot = MasterSlot.FirstOrDefault(x => x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start && x.End > newAppointment.Start && x is HolidaySlot) as HolidaySlot;
            int numberOfSlots = accessBlockSlot != null ? accessBlockSlot.NumberOfSlots : -1;
            var parametersClinicParameters = State.Parameters.FirstOrDefault(x => x.ClinicParameters.ID == clinicId);
            int maxOverbooksPerDay = parametersClinicParameters.ClinicParameters.MaxOverbooksPerDay;
            var isHoliday = holidaySlot != null && parametersClinicParameters.ClinicParameters.ScheduleOnHolidays != true;

            var overbookCount = GetOverbookCount(newAppointment.Start.Date, clinicId);

            // IsPreventAccess is left at its default here, so only the create command passes the
            // access block's prevent flag into the check.
            var scheduleVal = new OverbookCheck { Allowed = numberOfSlots, Conflicts = numberOfConflicts, IsHoliday = isHoliday, MasterOverbook = ActionCatalog.CanExecute(SchedulingEvents.CanMasterOverbookAppointments, parametersAccess), Overbook = ActionCatalog.CanExecute(SchedulingEvents.CanOverbookAppointments, parametersAccess), MaxOverbooksPerDay = maxOverbooksPerDay, OverbookCount = overbookCount};

            if (scheduleVal.IsOverbookRequired())
            {
                string reason;
                if (scheduleVal.CanOverbook(out reason))
                {
                    // Walk-ins use "4" where create uses "3", and pass null for copied data.
                    ShowCreateConfirmation("Overbook Required", reason, clinicId, "4", numberOfSlots, newAppointment, null);
                    return;
                }

                ShowErrorMessage("Scheduling Error", reason, newAppointment.ClinicWaitingList);
                return;
            }

            var parameters = new ScheduleAppointmentParameters
                {
                NewAppointment = newAppointment,
                ClinicId = clinicId,
                PurposeOfVisitType = "4",
                Overbook = false,
                NumberOfSlots = numberOfSlots,
            };

            PopupUseCaseService.OpenChildUseCase<ScheduleAppointmentView>(ViewNames.ScheduleAppointmentView, parameters);
        }

        /// <summary>
        /// Check-in needs an appointment that is not in the future, is scheduled and is not in
        /// flight, and the user must be allowed to modify appointments for its resource.
        /// </summary>
        private bool CanExecuteCheckIn(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment == null || appointment.IsInFuture())
            {
                return false;
            }

            // A valid appointment must be scheduled
            if (!appointment.IsScheduled() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            // Only the access value from the out parameter is used to decide the permission below.
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnCheckInAppointment(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            if (appointment == null)
            {
                return;
            }

            // If this is a temporary hrn, don't show the check in window
            if (!String.IsNullOrEmpty(appointment.AppointmentData.Patient.HealthRecordNumber))
            {
                int number;
                if (!Int32.TryParse(appointment.AppointmentData.Patient.HealthRecordNumber[0].ToString(), out number))
                {
                    ShowErrorMessage("Error Checking In", SchedulingErrorStrings.PatientHasTempHrn, null);
                    return;
                }
            }

            // The appointment itself is the parameter for the check-in view.
            PopupUseCaseService.OpenChildUseCase<CheckInAppointmentView>(ViewNames.CheckInAppointmentView, appointment);
        }

        private bool CanExecuteCheckOut(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
           
            // Check-out needs a checked-in appointment that is not in the future and not in
            // flight.
            if (appointment == null || appointment.IsInFuture() || !appointment.IsCheckedIn() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnCheckOutAppointment(object obj)
        {
            // Only a null check guards obj here; it is passed to the check-out view as it came in.
            if (obj != null)
            {
                PopupUseCaseService.OpenChildUseCase<CheckOutAppointmentView>(ViewNames.CheckOutAppointmentView, obj);
            }
        }

        /// <summary>
        /// Cancel has no date test, so future appointments can be cancelled as long as they are
        /// scheduled.
        /// </summary>
        private bool CanExecuteCancel(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment == null || !appointment.IsScheduled() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnCancelAppointment(object obj)
        {
            if (obj != null)
            {
                PopupUseCaseService.OpenChildUseCase<CancelAppointmentView>(ViewNames.CancelAppointmentView, obj);
            }
        }

        /// <summary>
        /// No-show needs a scheduled appointment whose time is not in the future.
        /// </summary>
        private bool CanExecuteNoShow(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment == null || appointment.IsInFuture() || !appointment.IsScheduled() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnNoShowAppointment(object obj)
        {
            if (obj != null)
            {
                PopupUseCaseService.OpenChildUseCase<NoShowAppointmentView>(ViewNames.NoShowAppointmentView, obj);
            }
        }

        /// <summary>
        /// Undo check-in has no date test; it only needs a checked-in appointment that is not in
        /// flight.
        /// </summary>
        private bool CanExecuteUndoCheckIn(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment == null || !appointment.IsCheckedIn() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        /// <summary>
        /// Order: build the message, ask for confirmation, then update the local status and send
        /// the message. A declined confirmation changes nothing.
        /// </summary>
        private void OnUndoCheckInAppointment(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            if (appointment == null)
            {
                return;
            }

            var confirmationMsg = new Confirmation { Content = "Are you sure you want to undo Check-In?", Title = "Undo Check-In Confirmation" };
            // Values are read from the appointment when the message is built, before the dialog is
            // shown; the callback sends these values.
            var undoCheckIn = new UndoCheckInAppointment
                {
                    AppointmentDateTime = appointment.AppointmentData.AppointmentDateTime,
                    ClinicId = appointment.AppointmentData.ClinicId,
                    PatientId = appointment.AppointmentData.Patient.ID,
                    AppointmentId = appointment.AppointmentData.ID,
                    CheckInDateTime = appointment.AppointmentData.CheckedIn,
                };

            // Exactly one message is sent, which is why each response handler below reads only
            // res[0].
            var messages = new List<IMessage> { undoCheckIn };
            ConfirmationNotification.Raise(
                confirmationMsg, 
                conf => 
                    {
                    if (!conf.Confirmed)
                    {
                        return;
                    }

                    // The local status changes before any reply arrives; a failed response below
                    // only shows an error and leaves this update in place.
                    UpdateAppointmentStatus(appointment.AppointmentData.ID, AppointmentChangeAction.Modified);
                    this.MessageService.Execute(messages.ToArray()).Subscribe(
                       res =>
                           {
                               if (res[0].ResponseType != ResponseType.Success)
                               {
                                   // Get a more friendly message to show to the user based on the message code
                                   var message = res[0].ResponseCode;
                                   // The response code is used as a resource key in
                                   // SchedulingErrorStrings. A code without an entry gives null
                                   // from GetString, so the error shows no mapped text.
                                   this.WorkspaceService.ShowError("Undo Check-In Error", SchedulingErrorStrings.ResourceManager.GetString(message));
                               }                                 
                           });
                           
                }
            );
        }

        private bool CanExecuteUndoCheckOut(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            // Undo check-out needs a checked-out appointment that is not in flight; there is no
            // date test.
            if (appointment == null || !appointment.IsCheckedOut() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnUndoCheckOutAppointment(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            if (appointment == null)
            {
                return;
            }

            var confirmationMsg = new Confirmation { Content = "Are you sure you want to undo Check-Out?", Title = "Undo Check-Out Confirmation" };
            var undoCheckOut = new UndoCheckOutAppointment
                {
                    AppointmentDateTime = appointment.AppointmentData.AppointmentDateTime,
                    AppointmentId = appointment.AppointmentData.ID,
                    ClinicId = appointment.AppointmentData.ClinicId,
                    PatientId = appointment.AppointmentData.Patient.ID,
                };
            
            var messages = new List<IMessage> { undoCheckOut };
            ConfirmationNotification.Raise(
                confirmationMsg, 
                conf => 
                {
                    if (!conf.Confirmed)
                    {
                        return;
                    }

                    // Undo check-out updates the local status with Checked_Out, while undo
                    // check-in and undo no-show use Modified.
                    UpdateAppointmentStatus(appointment.AppointmentData.ID, AppointmentChangeAction.Checked_Out);
                    this.MessageService.Execute(messages.ToArray()).Subscribe(
                        res =>
                        {
                            if (res[0].ResponseType != ResponseType.Success)
                            {
                                // Get a more friendly message to show to the user based on the message code
                                var message = res[0].ResponseCode;
                                this.WorkspaceService.ShowError("Undo Check-Out Error", SchedulingErrorStrings.ResourceManager.GetString(message));
                            } 
                        });
                }
            );
        }

        private bool CanExecuteUndoNoShow(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
           
            // Undo no-show needs a no-show appointment that is not in flight.
            if (appointment == null || !appointment.IsNoShow() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }

        private void OnUndoNoShowAppointment(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            if (appointment == null)
            {
                return;
            }

            // Unlike the other undo messages, this one carries no appointment id, only the
            // date-time, patient and clinic.
            var undoNoShow = new UndoNoShowAppointment
                {
                    AppointmentDateTime = appointment.AppointmentData.AppointmentDateTime,
                    PatientId = appointment.AppointmentData.Patient.ID,
                    ClinicId = appointment.AppointmentData.ClinicId,
                };

            var confirmationMsg = new Confirmation { Content = "Are you sure you want to undo No-Show?", Title = "Undo No-Show Confirmation" };

            var messages = new List<IMessage> { undoNoShow };
            ConfirmationNotification.Raise(
                confirmationMsg, 
                conf => 
                {
                    if (!conf.Confirmed)
                    {
                        return;
                    }
                    
                    // Here Execute is called before the local status update and the subscription
                    // is attached after it. The other undo handlers update first and subscribe in
                    // the same statement.
                    var mess = this.MessageService.Execute(messages.ToArray());
                    UpdateAppointmentStatus(appointment.AppointmentData.ID, AppointmentChangeAction.Modified);
                    mess.Subscribe(
                        res =>
                        {
                            if (res[0].ResponseType != ResponseType.Success)
                            {
                                // Get a more friendly message to show to the user based on the message code
                                var message = res[0].ResponseCode;
                                this.WorkspaceService.ShowError("Undo No-Show Error", SchedulingErrorStrings.ResourceManager.GetString(message));
                            } 
                        }
                                         );
                }
            );
        }

        private bool CanExecuteUndoCancel(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            // Undo cancel needs a cancelled appointment that is not in flight, with no date test,
            // and the same modify permission as the other commands.
            if (appointment == null || !appointment.IsCancelled() || appointment.InFlight)
            {
                return false;
            }

            // Check for Resources
            SchedulingResourceAccess parametersAccess;
            GetParametersForAppointment(appointment, out parametersAccess);

            return ActionCatalog.CanExecute(SchedulingEvents.CanModifyAppointments, parametersAccess);
        }
        #endregion
    }
}
