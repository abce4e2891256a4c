/*
 * Decides whether an appointment can be booked, moved or overbooked at a clinic, and prints
 * patient letters from the schedule view. GetClinicConflicts finds the peak number of active
 * appointments over a time range by stepping through the clinic's time-scale slots.
 * GetOverbookCount and BuildOverbookCheck build on it, adding the master slot's capacity, holiday
 * slots, clinic parameters and action-catalog permissions to produce an OverbookCheck. The
 * confirmation helpers raise Prism interaction requests; on confirm they open a scheduling popup,
 * and on decline they either notify the waiting list or refresh the filtered appointments. The
 * letter commands each pass a letter type and the patient's health record number to a new
 * PrintLetters.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    #region references
    using FluentDateTime;
    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Common;
    using Brinotec.Common.Messages;
    // ReSharper disable RedundantNameQualifier
    using Brinotec.Modules.Scheduling.Events;
    // ReSharper restore RedundantNameQualifier
    using Brinotec.Modules.Scheduling.Model;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Resources;
    using Resources;
    // ReSharper restore RedundantNameQualifier
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Telerik.Windows.Controls;
    // ReSharper disable RedundantNameQualifier
    using Telerik.Windows.Controls.ScheduleView;
    using Views;
    // ReSharper restore RedundantNameQualifier
    using DateTime = System.DateTime;
    // ReSharper restore RedundantNameQualifier
    #endregion references

    public partial class ResourceScheduleViewModel : ScheduleViewModelBase
    {
        #region Properties

        /// <summary>
        /// Returns the highest number of active appointments (those with a null Status) at one
        /// clinic that fully cover any single time-scale slot in the range. When id is given, that
        /// appointment is left out so it is not counted against itself. Returns 0 when the clinic
        /// has no entry in State.Parameters.
        /// </summary>
        private int GetClinicConflicts(string clinicId, DateTime startTime, DateTime endTime, string id = null)
        {
            var clinicParams = State.Parameters.FirstOrDefault(x => x.ClinicParameters.ID == clinicId);

            if(clinicParams != null)
            {
                // Only appointments on the same calendar date as startTime are considered. The
                // outer filter keeps those that span startTime, span endTime, or lie inside the
                // range.
                var clinicApts = (string.IsNullOrEmpty(id)
                                      ? Appointments.Where(
                                          x => x.AppointmentData.ClinicId == clinicId && x.Start.Date == startTime.Date && x.AppointmentData.Status == null).ToList()
                                      : Appointments.Where(
                                          x =>
                                          x.AppointmentData.ClinicId == clinicId && x.Start.Date == startTime.Date &&
                                          x.AppointmentData.Status == null && x.AppointmentData.ID != id).
                                              ToList()).Where(
                                                  x => (x.Start <= startTime && x.End > startTime) ||
                                                       (x.Start < endTime && x.End >= endTime) ||
                                                       (x.Start >= startTime && x.End < startTime) ||
                                                       (x.Start >= startTime && x.End <= endTime)).ToList();

                var timeScale = clinicParams.TimeScale;

                Double diffInMinutes = endTime.Subtract(startTime).TotalMinutes;

                int maxOccurence = 0;

                // The bound is inclusive, so the last slot can start at endTime and run past it.
                // Example: 9:00–9:30 with a 15-minute scale gives x = 0, 15, 30, which checks the
                // slots 9:00–9:15, 9:15–9:30 and 9:30–9:45.
                for(long x=0; x <= diffInMinutes; x += timeScale)
                {
                    DateTime slotStart = startTime.AddMinutes(x);
                    DateTime slotEnd = startTime.AddMinutes(x + timeScale);
                    // An appointment counts only if it covers the whole slot. Example: an
                    // appointment from 9:00 to 9:30 counts for 9:00–9:15 and 9:15–9:30 but not for
                    // 9:30–9:45, so on its own it yields a maximum of 1.
                    var count =  clinicApts.Count(y => y.Start <= slotStart && y.End >= slotEnd);

                    if(count > maxOccurence)
                    {
                        maxOccurence = count;
                    }
                }

                return maxOccurence;
            }

            return 0;
        }

        /// <summary>
        /// Counts the clinic's active overbooked appointments on the given date that are still over
        /// capacity, measured against the other appointments around each one. An overbook is not
        /// counted once enough other appointments have been removed that it fits within its master
        /// slot's capacity.
        /// </summary>
        private int GetOverbookCount(DateTime date, string clinicId)
        {
            var apts = Appointments.Where(x => x.AppointmentData.OverBook == true && x.Start.Date == date.Date && x.AppointmentData.ClinicId == clinicId);

            int count = 0;

            foreach (var ovbApt in apts)
            {
                if (ovbApt.AppointmentData.Status == null)
                {
                    int conflicts = GetClinicConflicts(ovbApt.AppointmentData.ClinicId, ovbApt.Start, ovbApt.End, ovbApt.AppointmentData.ID);
                    // The first master slot for the same resource that contains the appointment's
                    // start is taken before the cast. If that first match is not an
                    // AccessBlockSlot (a HolidaySlot, for example), slot becomes null even when
                    // another matching slot is an access block.
                    var slot = MasterSlot.FirstOrDefault(x => x.Resources[0].ResourceName == ovbApt.Resources[0].ResourceName && x.Start <= ovbApt.Start && x.End > ovbApt.Start) as AccessBlockSlot;

                    // An overbook counts when no access block slot is found, or when the other
                    // appointments already fill the slot's capacity. Example: with NumberOfSlots
                    // 2, conflicts of 2 count and conflicts of 1 do not. A zero-capacity slot with
                    // zero conflicts also counts.
                    if (slot == null)
                    {
                        count++;
                    }
                    else if (conflicts >= slot.NumberOfSlots || (conflicts == 0 && slot.NumberOfSlots == 0))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// With no limit configured, DateTime.MaxValue is returned so that every booking date
        /// compares as earlier. Otherwise the limit is measured from midnight today: a limit of 30
        /// gives today plus 30 days at 00:00.
        /// </summary>
        private static DateTime GetFutureBookingDate(ClinicParameters parameters)
        {
            if(!parameters.MaxDaysForFutureBooking.HasValue)
            {
                return DateTime.MaxValue;
            }

            return DateTime.Today.AddDays(parameters.MaxDaysForFutureBooking.Value);

        }


        /// <summary>
        /// When the failed action came from a waiting-list drag, an event with IsScheduled false is
        /// published first so the waiting list can treat the item as still unscheduled. The error
        /// is shown in either case.
        /// </summary>
        private void ShowErrorMessage(string title, string error, ClinicWaitingList waitListItem = null)
        {
            if(waitListItem != null)
            {
                EventAggregator.Publish(new WaitingListItemDragSuccessfulEvent
                    {
                        WaitingListItemId = waitListItem.ID,
                        ClinicId = waitListItem.Clinic.ID,
                        IsScheduled = false
                    });
            }

            WorkspaceService.ShowError(title, error);
                
        }

        /// <summary>
        /// Like ShowErrorMessage, but raises ErrorNotification instead. Its callback refreshes the
        /// filtered collection for appointmentId once the dialog closes, whatever the user chose.
        /// </summary>
        private void ShowErrorConfirmation(string title, string content, ClinicWaitingList waitListItem, string appointmentId)
        {
            if(waitListItem != null)
            {
                EventAggregator.Publish(new WaitingListItemDragSuccessfulEvent
                    {
                        WaitingListItemId = waitListItem.ID,
                        ClinicId = waitListItem.Clinic.ID,
                        IsScheduled = false
                    });
            }

            var confirmation = new Confirmation
            {
                Title = title,
                Content = content
            };

            ErrorNotification.Raise(confirmation, c => UpdateFilteredCollection(appointmentId));
        }

        /// <summary>
        /// Asks whether to create an overbooked appointment. The null check on apt runs before any
        /// dialog is raised, so a null argument never reaches the callback.
        /// </summary>
        private void ShowCreateConfirmation(string title, string content, string clinicId, string purposeOfVisit,
                                            int numberOfSlots,
                                            ScheduleViewAppointment apt, CopiedAppointmentData patient = null)
        {
            if(apt == null)
            {
                throw new ArgumentNullException("apt");
            }

            var confirmation = new Confirmation {Title = title, Content = content};

            // On decline, a waiting-list item is reported back as unscheduled. On confirm,
            // ScheduleAppointmentView opens with Overbook always set to true and the given slot
            // count and copied patient data.
            ConfirmationNotification.Raise(confirmation, c =>
            {
                if (!confirmation.Confirmed)
                {
                    if (apt.ClinicWaitingList != null)
                    {
                        EventAggregator.Publish(new WaitingListItemDragSuccessfulEvent
                        {
                            WaitingListItemId = apt.ClinicWaitingList.ID,
                            ClinicId = apt.ClinicWaitingList.Clinic.ID,
                            IsScheduled = false
                        });
                    }

                    return;
                }


                PopupUseCaseService.OpenChildUseCase<ScheduleAppointmentView>("ScheduleAppointmentView", new ScheduleAppointmentParameters
                    {
                        NewAppointment = apt,
                        ClinicId = clinicId,
                        PurposeOfVisitType = purposeOfVisit,
                        Overbook = true,
                        CopiedAppointmentData = patient,
                        NumberOfSlots = numberOfSlots
                    });
            });
        }

        /// <summary>
        /// Confirming a move opens ReScheduleAppointmentView with both the new and the old
        /// appointment. The overbook flag and slot count are passed through unchanged.
        /// </summary>
        private void ShowSaveConfirmation(string title, string content,
                                          ScheduleViewAppointment newAppointment, Appointment oldAppointment,
                                          string purposeOfVisit, bool isOverbook, int numberOfSlots)
        {
            var confirmation = new Confirmation { Title = title, Content = content };

            ConfirmationNotification.Raise(confirmation, c =>
            {
                if (c.Confirmed)
                {
                    PopupUseCaseService.OpenChildUseCase<ReScheduleAppointmentView>("ReScheduleAppointmentView", new ScheduleAppointmentParameters
                    {
                        NewAppointment = newAppointment,
                        OldAppointment = oldAppointment,
                        PurposeOfVisitType = purposeOfVisit,
                        Overbook = isOverbook,
                        NumberOfSlots = numberOfSlots
                    });

                    return;
                }

                // A declined move refreshes the filtered collection for the old appointment, which
                // puts the dragged item back where it was.
                UpdateFilteredCollection(oldAppointment.ID);
            });
        }

        /// <summary>
        /// Same flow as ShowSaveConfirmation. The only difference is that confirming opens
        /// ScheduleAppointmentView with the old appointment attached, instead of the reschedule
        /// view.
        /// </summary>
        private void ShowMigrateConfirmation(string title, string content,
                                          ScheduleViewAppointment newAppointment, Appointment oldAppointment,
                                          string purposeOfVisit, bool isOverbook, int numberOfSlots)
        {
            var confirmation = new Confirmation { Title = title, Content = content };

            ConfirmationNotification.Raise(confirmation, c =>
            {
                if (c.Confirmed)
                {
                    PopupUseCaseService.OpenChildUseCase<ScheduleAppointmentView>("ScheduleAppointmentView", new ScheduleAppointmentParameters
                    {
                        NewAppointment = newAppointment,
                        OldAppointment = oldAppointment,
                        PurposeOfVisitType = purposeOfVisit,
                        Overbook = isOverbook,
                        NumberOfSlots = numberOfSlots
                    });

                    return;
                }

                UpdateFilteredCollection(oldAppointment.ID);
            });
        }

        /// <summary>
        /// Reuses the create-appointment rules for a proposed time and resources by wrapping them
        /// in a temporary Slot. Nothing is added to the schedule.
        /// </summary>
        private bool IsNewTimeSlotValid(DateTime startTime, DateTime endTime, ResourceCollection resources)
        {
            var tempSlot = new Slot {Start = startTime, End = endTime};
            tempSlot.Resources.AddRange(resources);

            return CanExecuteCreateAppointment(tempSlot);
        }

        /// <summary>
        /// Treats a drag as a real change when it lands on a different clinic, or on the same
        /// clinic with a different length. The clinic ID is the part of the resource name before
        /// the first '-', or the whole name when it has no '-'.
        /// </summary>
        private bool IsDragLegitimate(Appointment model, ScheduleViewAppointment apt)
        {
            var resource = apt.Resources[0];

            if (resource == null)
            {
                return false;
            }

            var clinicId = resource.ResourceName.Split('-')[0];

            if (model.ClinicId == clinicId)
            {
                var length = apt.End.Subtract(apt.Start).TotalMinutes;
                // Example: with LengthOfAppt 30, a drop at 9:00–9:45 gives 45 and returns true,
                // while a drop at 9:00–9:30 returns false because only the start time moved.
                return model.LengthOfAppt != length;
            }

            return true;
        }

        /// <summary>
        /// Collects the inputs for an overbook decision at the new position. It returns null when
        /// the new appointment has no resource. It requires a non-null oldAppointment and a
        /// State.Parameters entry for the clinic, because both are dereferenced without checks.
        /// </summary>
        private OverbookCheck BuildOverbookCheck(ScheduleViewAppointment newAppointment, Appointment oldAppointment)
        {
            var resource = newAppointment.Resources.FirstOrDefault();

            if(resource == null)
            {
                return null;
            }

            var clinicId = resource.ResourceName.Split('-')[0];

            var accessResource = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == clinicId);

            var masterSlot =
                MasterSlot.FirstOrDefault(
                    x =>
                    x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start &&
                    x.End > newAppointment.Start) as AccessBlockSlot;

            // A separate lookup limited to HolidaySlot is needed because the master-slot lookup
            // above casts to AccessBlockSlot, which turns a holiday slot into null.
            var holidaySlot =
               MasterSlot.FirstOrDefault(
                   x =>
                   x.Resources[0].ResourceName == newAppointment.Resources[0].ResourceName && x.Start <= newAppointment.Start &&
                   x.End > newAppointment.Start && x is HolidaySlot) as HolidaySlot;
            
            // An Allowed value of -1 means no access block slot covers the new start time.
            var allowedSlots = masterSlot != null ? masterSlot.NumberOfSlots : -1;
            // Conflicts exclude the appointment being moved, so it is not counted as clashing with
            // itself.
            int conflictCount = GetClinicConflicts(clinicId, newAppointment.Start, newAppointment.End, oldAppointment.ID);

            var clinicParameters = State.Parameters.FirstOrDefault(x => x.ClinicParameters.ID == clinicId);
            var maxOverbooksPerDay = clinicParameters.ClinicParameters.MaxOverbooksPerDay;
            // The slot is treated as a holiday only when a holiday slot covers the start and the
            // clinic's ScheduleOnHolidays is null.
            var isHoliday = holidaySlot != null && clinicParameters.ClinicParameters.ScheduleOnHolidays == null;
            // The overbook count covers the whole calendar day of the new start, not only the
            // target slot.
            var overbookCount = GetOverbookCount(newAppointment.Start.Date, clinicId);

            // Both permission checks run against the access resource for the clinic, which is null
            // when State.Resources has no match for the clinic.
            return new OverbookCheck
            {
                Allowed = allowedSlots,
                Conflicts = conflictCount,
                IsHoliday = isHoliday,
                MasterOverbook = ActionCatalog.CanExecute("CanMasterOverbookAppointments", accessResource),
                Overbook = ActionCatalog.CanExecute("CanOverbookAppointments", accessResource),
                MaxOverbooksPerDay = maxOverbooksPerDay,
                OverbookCount = overbookCount
            };
        }

        private void ExecuteMessage(IMessage message)
        {
            // Clears the busy flag on every response. Any response other than a success is
            // treated as an error: the view is force-refreshed and the error is shown, looked up
            // by its response code.
            MessageService.Execute(message).Subscribe(x =>
            {
                IsBusy = false;

                // Only the first response item is inspected; any further items are ignored.
                if (x[0].ResponseType != ResponseType.Success)
                {
                    var reason = x[0].ResponseCode;
                    ForceRefreshAppointmentsViewCommand.Execute(null);
                    WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(reason));
                }
            });
        }
        #endregion

        #region Printing Appointment Letters

        /// <summary>
        /// Gets or sets the Print Pre-appointment letter command.
        /// </summary>
        /// <value>
        /// The select Print Pre-appointment command.
        /// </value>
        public ICommand PrintPreAppointmentLetterCommand { get; set; }

        /// <summary>
        /// The pre-appointment letter is available only for appointments that are scheduled.
        /// </summary>
        private static bool CanExecutePrintPreAppointmentLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            return appointment != null && appointment.IsScheduled();
        }

        /// <summary>
        /// Handles the calender printing of the pre-appointment letter.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutePrintPreAppointmentLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment != null)
            {
                // A new PrintLetters is created for each print. It receives the appointment ID, an
                // empty third argument, and the patient's health record number, or null when there
                // is no patient.
                var printLetters = new PrintLetters(PopupUseCaseService);
                printLetters.PrintLetter(
                    appointment.AppointmentData.ID, 
                    PrintLetterType.PreAppointment, 
                    "", 
                    appointment.AppointmentData != null && appointment.AppointmentData.Patient != null ? appointment.AppointmentData.Patient.HealthRecordNumber : null);
            }
        }

        /// <summary>
        /// Gets or sets the Print future appointment letter command.
        /// </summary>
        /// <value>
        /// The select Print future appointment command.
        /// </value>
        public ICommand PrintFutureAppointmentLetterCommand { get; set; }

        /// <summary>
        /// Enabled for any schedule appointment whatever its state. The execute method then does
        /// nothing when there is no patient.
        /// </summary>
        private static bool CanExecutePrintFutureAppointmentLetterCommand(object obj)
        {
            return obj is ScheduleViewAppointment;
        }

        /// <summary>
        /// Handles the calender printing of the future appointment letter.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutePrintFutureAppointmentLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment != null && appointment.AppointmentData != null && appointment.AppointmentData.Patient != null)
            {
                var printLetters = new PrintLetters(PopupUseCaseService);
                // This letter is keyed by the patient's ID and name, not the appointment's. An
                // appointment without a patient prints nothing.
                printLetters.PrintLetter(
                    appointment.AppointmentData.Patient.ID, 
                    PrintLetterType.FutureAppointment,
                    appointment.AppointmentData.Patient.Name,
                    appointment.AppointmentData != null && appointment.AppointmentData.Patient != null ? appointment.AppointmentData.Patient.HealthRecordNumber : null);
            }
        }

        /// <summary>
        /// Gets or sets the Show No Show Letter command.
        /// </summary>
        /// <value>
        /// The select Show No Show Letter command.
        /// </value>
        public ICommand PrintNoShowLetterCommand { get; set; }

        /// <summary>
        /// The no-show letter is available only for appointments marked as no-show.
        /// </summary>
        private static bool CanExecutePrintNoShowLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            return appointment != null && appointment.IsNoShow();
        }

        /// <summary>
        /// Handles the calender printing of the Show No Show Letter.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutePrintNoShowLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment != null)
            {
                // Same call pattern as the pre-appointment letter, keyed by the appointment ID
                // with the NoShow letter type.
                var printLetters = new PrintLetters(PopupUseCaseService);
                printLetters.PrintLetter(
                    appointment.AppointmentData.ID, 
                    PrintLetterType.NoShow, 
                    "", 
                    appointment.AppointmentData != null && appointment.AppointmentData.Patient != null ? appointment.AppointmentData.Patient.HealthRecordNumber : null);
            }
        }

        /// <summary>
        /// Gets or sets the Clinic cancelled letter command.
        /// </summary>
        /// <value>
        /// The select Clinic cancelled letter command.
        /// </value>
        public ICommand PrintClinicCancelledLetterCommand { get; set; }

        /// <summary>
        /// Enabled only for appointments cancelled by the clinic.
        /// </summary>
        private static bool CanExecutePrintClinicCancelledLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;
            return appointment != null && appointment.IsCancelledByClininc();
        }

        /// <summary>
        /// Calender printing of the clinic cancelled letter.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutePrintClinicCancelledLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment != null)
            {
                // Keyed by the appointment ID with an empty third argument, using the
                // CancelledByClinic letter type.
                var printLetters = new PrintLetters(PopupUseCaseService);
                printLetters.PrintLetter(
                    appointment.AppointmentData.ID, 
                    PrintLetterType.CancelledByClinic,
                    "",
                    appointment.AppointmentData != null && appointment.AppointmentData.Patient != null ? appointment.AppointmentData.Patient.HealthRecordNumber : null);
            }
        }

        /// <summary>
        /// Gets or sets the patient cancelled letter command.
        /// </summary>
        /// <value>
        /// The select patient cancelled letter command.
        /// </value>
        public ICommand PrintPatientCancelledLetterCommand { get; set; }

        /// <summary>
        /// Enabled only for appointments cancelled by the patient.
        /// </summary>
        private static bool CanExecutePrintPatientCancelledLetterCommand(object obj)
        {
             var appointment = obj as ScheduleViewAppointment;
            return appointment != null && appointment.IsCancelledBypatient();
        }

        /// <summary>
        /// Calender printing of the patient cancelled letter.
        /// </summary>
        /// <param name="obj"></param>
        private void ExecutePrintPatientCancelledLetterCommand(object obj)
        {
            var appointment = obj as ScheduleViewAppointment;

            if (appointment != null)
            {
                // Keyed by the appointment ID with an empty third argument, using the
                // CancelledByPatient letter type.
                var printLetters = new PrintLetters(PopupUseCaseService);
                printLetters.PrintLetter(
                    appointment.AppointmentData.ID, 
                    PrintLetterType.CancelledByPatient,
                    "",
                    appointment.AppointmentData != null && appointment.AppointmentData.Patient != null ? appointment.AppointmentData.Patient.HealthRecordNumber : null);
            }
        }

        /// <summary>
        /// Gets or sets the wellness print report command.
        /// </summary>
        /// <value>
        /// The select wellness print report command.
        /// </value>
        public ICommand PrintWellnessHandoutReportCommand { get; set; }

        /// <summary>
        /// Enabled for any schedule appointment; the appointment's state and patient are not
        /// checked.
        /// </summary>
        private static bool CanExecuteCanPrintWellnessHandoutReportCommand(object obj)
        {
            return obj is ScheduleViewAppointment;
        }

        /// <summary>
        /// Gets or sets the can print wellness handout report command.
        /// </summary>
        /// <value>
        /// The can print wellness handout report command.
        /// </value>
        public ICommand CanPrintWellnessHandoutReportCommand { get; set; }

        public void ExecuteCanPrintWellnessHandoutReportCommand(object obj)
        {
        }

        #endregion
    }
}
