/*
 * Context-menu commands for the resource schedule view model, mostly as CanExecute/Execute pairs
 * that decide whether an action fits the clicked slot or appointment and then carry it out. The
 * parallel commands turn the selected appointment's start, end and resources into a slot and reuse
 * the create and walk-in slot logic. Handlers that take routed events walk from the clicked menu
 * item up to its RadContextMenu and RadScheduleView to find the target, then pass the slot and the
 * clicked item's header to OnCreateAppointment. CopiedPatients is filled by copy and read by
 * paste; OpenPatients is rebuilt whenever schedule-for availability is checked.
 */
using System;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Modules.Scheduling.Model;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using System.ComponentModel.Composition;
using Brinotec.Modules.Scheduling.Views;
using Brinotec.Modules.Scheduling.Resources;
using P = Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows;
using Telerik.Windows.Controls;
using FluentDateTime;
using FluentValidation;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    public partial class ResourceScheduleViewModel : ScheduleViewModelBase
    {
        #region CreateParallelAppointmentCommand.

        /// <summary>
        /// A parallel appointment is allowed exactly when a new appointment could be created over
        /// the same start, end and resources as the selected one. An appointment without resources
        /// gives false before any slot is built.
        /// </summary>
        private bool CanExecuteCreateParallelAppointmentCommand(object obj)
        {

            var selectedApp = obj as P.IAppointment;
            if (selectedApp == null || selectedApp.Resources == null || selectedApp.Resources.Count == 0)
            {
                return false;
            }

            var slot = new P.Slot(selectedApp.Start, selectedApp.End, selectedApp.Resources);
            return CanExecuteCreateAppointment(slot);
        }

        /// <summary>
        /// Repeats the CanExecute guard, so a null or resource-less parameter returns quietly
        /// instead of building a slot.
        /// </summary>
        private void ExecuteCreateParallelAppointmentCommand(object obj)
        {
            var selectedApp = obj as P.IAppointment;
            if (selectedApp == null || selectedApp.Resources == null || selectedApp.Resources.Count == 0)
            {
                return;
            }

            var slot = new P.Slot(selectedApp.Start, selectedApp.End, selectedApp.Resources);
            OnCreateAppointment(slot);
        }

        /// <summary>
        /// Same rule as the parallel create check, but it defers to the walk-in availability check
        /// for the derived slot.
        /// </summary>
        private bool CanExecuteParallelWalkinAppointmentCommand(object obj)
        {

            var selectedApp = obj as P.IAppointment;
            if (selectedApp == null || selectedApp.Resources == null || selectedApp.Resources.Count == 0)
            {
                return false;
            }

            var slot = new P.Slot(selectedApp.Start, selectedApp.End, selectedApp.Resources);
            return CanExecuteWalkinAppointment(slot);
        }

        private void ExecuteParallelWalkinAppointmentCommand(object obj)
        {
            var selectedApp = obj as P.IAppointment;
            if (selectedApp == null || selectedApp.Resources == null || selectedApp.Resources.Count == 0)
            {
                return;
            }

            var slot = new P.Slot(selectedApp.Start, selectedApp.End, selectedApp.Resources);
            OnWalkinAppointment(slot);
        }

        #endregion

        #region CanScheduleParallelAppointmentFor
        /// <summary>
        /// Needs at least one open patient plus the parallel-create check. Unlike
        /// CanExecuteScheduleAppointmentFor, this does not reload OpenPatients, so it sees whatever
        /// list was last built.
        /// </summary>
        private bool CanExecuteCanScheduleParallelAppointmentForCommand(object obj)
        {
            return OpenPatients != null && OpenPatients.Count > 0 && CanExecuteCreateParallelAppointmentCommand(obj);

        }

        /// <summary>
        /// Has no body, so executing this command has no effect.
        /// </summary>
        private static void ExecuteCanScheduleParallelAppointmentForCommand(object obj)
        {
        }
        #endregion

        #region CreateBlock
        /// <summary>
        /// Refuses when the first master slot for the same first resource that covers the slot's
        /// start is an AccessBlockSlot. Only that first match is tested, and full Start values are
        /// compared rather than time of day. Example: master 09:00–12:00 and slot start 10:00
        /// matches because 09:00 &lt;= 10:00 and 12:00 &gt; 10:00. A non-slot argument goes
        /// straight to the permission check.
        /// </summary>
        private bool CanExecuteCreateBlock(object arg)
        {
            if (arg is P.Slot)
            {
                P.Slot slot = arg as P.Slot;
                if (MasterSlot.Where(x => x.Resources[0].ResourceName == slot.Resources[0].ResourceName
                 && x.Start <= slot.Start && x.End > slot.Start).FirstOrDefault() is AccessBlockSlot)
                    return false;
            }
            return ActionCatalog.CanExecute("CanCreateBlock");
        }

        /// <summary>
        /// Runs the validations in order and opens the block popup only if none fails; each failure
        /// shows an error and stops.
        /// </summary>
        private void OnCreateBlock(object obj)
        {
            if (obj is P.Slot)
            {
                P.Slot slot = obj as P.Slot;

                // Only the date part is compared, so any time today passes, even one already gone.
                if (slot.Start.Date < DateTime.Today)
                {
                    ShowErrorMessage("Schedule Block Error", SchedulingErrorStrings.ScheduleBlockMustBePresentOrFuture);
                    return;
                }

                // A slot crossing midnight is rejected, for example 23:00 to 01:00 the next day.
                if (slot.Start.Date != slot.End.Date)
                {
                    ShowErrorMessage("Schedule Block Error", SchedulingErrorStrings.ScheduleBlockCannotExceedOneDay);
                    return;
                }

                // Only the first resource is used. A slot with no resource returns without any
                // message.
                var blockingResource = slot.Resources.FirstOrDefault();
                if (blockingResource == null)
                    return;

                // The clinic id is the text before the first '-' in the resource name. "C12-Room3"
                // gives "C12", and a name without a dash is used whole.
                string blockingClinicId = blockingResource.ResourceName.Split('-')[0];
                // Looks for same-clinic, same-day appointments with no Status that are not
                // cancelled and that overlap the slot. Because && binds tighter than ||, each
                // clause is one overlap case: spanning the slot start, spanning its end, or lying
                // wholly inside it. Example: for slot 10:00–11:00, an appointment at 10:30–10:45
                // conflicts, but one at 11:00–11:30 does not. Any conflict in the clinic blocks
                // the request, not only conflicts on this resource.
                if (Appointments.Where(x => x.AppointmentData.ClinicId == blockingClinicId && x.Start.Date == slot.Start.Date).ToList()
                    .Where(x => x.AppointmentData.Status == null && x.AppointmentData.BrinotecStatus != BrinotecStatus.Cancel).ToList()
                    .Where(x => x.Start <= slot.Start && x.End > slot.Start || x.Start < slot.End && x.End >= slot.End || x.Start >= slot.Start && x.End < slot.Start || x.Start >= slot.Start && x.End <= slot.End).ToList().Count > 0)
                {
                    ShowErrorMessage("Schedule Block Error", SchedulingErrorStrings.ScheduleBlockError);
                    return;
                }

                PopupUseCaseService.OpenChildUseCase<ScheduleBlockView>("ScheduleBlockView", new object[] { slot });
            }
        }
        #endregion

        #region ScheduleParallelAppointmentFor
        /// <summary>
        /// The slot comes from the schedule view's selected appointment, not from a command
        /// parameter. OriginalSource is the submenu item actually clicked and Source is the item
        /// handling the event. With no selected appointment nothing happens.
        /// </summary>
        private void ExecuteScheduleParallelAppointmentForCommand(RadRoutedEventArgs e)
        {
            var clickedItem = e.OriginalSource as RadMenuItem;

            var menuItem = e.Source as RadMenuItem;
            if (menuItem == null)
            {
                return;
            }

            var contextMenu = menuItem.Menu as RadContextMenu;
            if (contextMenu == null)
            {
                return;
            }
            var scheduleView1 = contextMenu.UIElement as RadScheduleView;
            if (scheduleView1 == null)
            {
                return;
            }

            var selectedApp = scheduleView1.SelectedAppointment as P.IAppointment;

            if (selectedApp != null)
            {
                var slot = new P.Slot(selectedApp.Start, selectedApp.End, selectedApp.Resources);
                if (clickedItem == null)
                {
                    return;
                }

                // The clicked item's header is passed as the chosen user, alongside the slot, in a
                // two-element array.
                object selectedUser = clickedItem.Header;
                OnCreateAppointment(new object[] { slot, selectedUser });
            }
        }
        #endregion

        #region CopyPatient
        /// <summary>
        /// Only appointments that carry a patient can be copied.
        /// </summary>
        private static bool CanExecuteCopyPatientCommand(object obj)
        {
            var selectedApp = obj as ScheduleViewAppointment;
            if (selectedApp == null)
            {
                return false;
            }


            return (selectedApp.AppointmentData.Patient != null);
        }

        /// <summary>
        /// Keeps at most six distinct patients, oldest first. Copying a patient already in the list
        /// removes that entry so the new copy moves to the end. Example: with five entries
        /// including patient 7, copying 7 again removes it to leave four and then adds it back to
        /// make five. With six distinct entries, a new patient drops index 0 before being added.
        /// </summary>
        private void ExecuteCopyPatientCommand(object obj)
        {
            var selectedApp = obj as ScheduleViewAppointment;
            if (selectedApp == null)
            {
                return;
            }

            var patient = selectedApp.AppointmentData.Patient;

            if (patient == null) return;

            if (CopiedPatients.Any(x => x.Patient.ID == patient.ID))
            {
                CopiedPatients.RemoveAll(x => x.Patient.ID == patient.ID);
            }
            if (CopiedPatients.Count == 6)
            {
                CopiedPatients.RemoveAt(0);
            }

            // The appointment's Other text is kept with the patient.
            var copiedAppointmentData = new CopiedAppointmentData { Patient = patient, OtherInfo = selectedApp.AppointmentData.Other };

            CopiedPatients.Add(copiedAppointmentData);
        }
        #endregion

        #region PastePatient
        /// <summary>
        /// Paste needs at least one copied patient and a slot where an appointment could be
        /// created.
        /// </summary>
        private bool CanExecuteCanPasteCommand(object obj)
        {
            if (CopiedPatients.Count == 0) return false;
            return CanExecuteCreateAppointment(obj);
        }

        private static void ExecuteCanPasteCommand(object obj)
        {
        }

        /// <summary>
        /// Uses the schedule view's SelectedSlot rather than a command parameter, and passes the
        /// clicked item's header as the chosen entry.
        /// </summary>
        private void ExecutePastePatientCommand(RadRoutedEventArgs e)
        {
            var clickedItem = e.OriginalSource as RadMenuItem;

            var menuItem = e.Source as RadMenuItem;
            if (menuItem == null)
            {
                return;
            }

            var contextMenu = menuItem.Menu as RadContextMenu;
            if (contextMenu == null)
            {
                return;
            }
            var scheduleView1 = contextMenu.UIElement as RadScheduleView;
            if (scheduleView1 == null)
            {
                return;
            }

            var selectedSlot = scheduleView1.SelectedSlot;
            if (clickedItem == null)
            {
                return;
            }

            object selectedUser = clickedItem.Header;
            OnCreateAppointment(new object[] { selectedSlot, selectedUser });
        }

        #endregion

        #region FixAppointment
        public ICommand FixAppointmentCommand { get; private set; }
        /// <summary>
        /// Reuses the CanCreateBlock permission and accepts any ScheduleViewAppointment.
        /// </summary>
        private bool CanExecuteFixAppointmentCommand(object obj)
        {
            return ActionCatalog.CanExecute("CanCreateBlock") && obj is ScheduleViewAppointment;
        }
        /// <summary>
        /// Does nothing unless the appointment has data, a patient and a purpose of visit. IsBusy
        /// is set before the message is sent and cleared in the result callback.
        /// </summary>
        private void ExecuteFixAppointmentCommand(object obj)
        {
            var selectedApp = obj as ScheduleViewAppointment;
            if (selectedApp != null && selectedApp.AppointmentData != null
                && selectedApp.AppointmentData.Patient != null && selectedApp.AppointmentData.PurposeOfVisit != null)
            {
                IsBusy = true;
                var fixAppMessage = new FixAppointment
                {
                    ScheduledBy = selectedApp.AppointmentData.ScheduledBy == null ? AppContext.CurrentUser.Id : selectedApp.AppointmentData.ScheduledBy.Id,
                    AppointmentDateTime = selectedApp.AppointmentData.AppointmentDateTime,
                    ClinicId = selectedApp.AppointmentData.ClinicId,
                    LengthOfAppointment = selectedApp.AppointmentData.LengthOfAppt,
                    PatientId = selectedApp.AppointmentData.Patient.ID,
                    PurposeOfVisitId = selectedApp.AppointmentData.PurposeOfVisit.Id,
                    OtherInfo = selectedApp.AppointmentData.Other
                };

                MessageService.Execute(fixAppMessage).Subscribe(result =>
                {
                    IsBusy = false;
                    // Only the first response is inspected; a non-OK one shows its ResponseCode as
                    // an error.
                    if (result[0].ResponseType != Common.Messages.ResponseType.OK)
                    {
                        var responseMessage = result[0].ResponseCode;
                        WorkspaceService.ShowError(this.ToString(), responseMessage);
                    }
                });
            }

        }

        #endregion

        #region ScheduleAppointmentFor

        /// <summary>
        /// Refreshes OpenPatients as a side effect, so every availability check works on the
        /// current open tiles.
        /// </summary>
        private bool CanExecuteScheduleAppointmentFor(object obj)
        {
            OnContextMenuOpened();
            return OpenPatients != null && OpenPatients.Count > 0 && CanExecuteCreateAppointment(obj);
        }

        private static void OnCanScheduleAppointmentFor(object obj)
        {
        }


        /// <summary>
        /// Keeps open patient tiles that have a health record number whose facility id matches the
        /// current division id, formatted with the invariant culture. Each kept tile is wrapped in
        /// a CopiedAppointmentData that has only Patient set.
        /// </summary>
        private void OnContextMenuOpened()
        {

            var openPatientsTiles = PatientWorkspaceService.OpenPatientTiles.Values.ToList();

            // Reload the open patients list for the current division
            OpenPatients = openPatientsTiles.Where(x => x.HealthRecordNumbers.Any(y => y.Facility.Id == this.AppContext.CurrentDivision.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                .Select(patient => new CopiedAppointmentData { Patient = patient }).ToList();

        }

        /// <summary>
        /// Follows the same path from menu item to schedule view as the paste handler, creating on
        /// the selected slot for the clicked header.
        /// </summary>
        private void OnScheduleAppointmentFor(RadRoutedEventArgs e)
        {
            var clickedItem = e.OriginalSource as RadMenuItem;

            var menuItem = e.Source as RadMenuItem;
            if (menuItem == null)
            {
                return;
            }

            var scheduleContextMenu = menuItem.Menu as RadContextMenu;
            if (scheduleContextMenu == null)
            {
                return;
            }
            var scheduleView = scheduleContextMenu.UIElement as RadScheduleView;
            if (scheduleView == null)
            {
                return;
            }

            var selectedSlot = scheduleView.SelectedSlot;
            if (clickedItem == null)
            {
                return;
            }

            object selectedUser = clickedItem.Header;
            OnCreateAppointment(new object[] { selectedSlot, selectedUser });
        }

        #endregion

        #region CreateAppointment

        /// <summary>
        /// Checks run in order: the slot has resources, clinic parameters and resource access are
        /// found, the modify permission is granted, and the start is before the future-booking
        /// limit. After that, master overbooking outside month view allows the appointment;
        /// otherwise the weekly master template decides.
        /// </summary>
        private bool CanExecuteCreateAppointment(object obj)
        {
            var slot = obj as P.Slot;
            if (slot == null || slot.Resources == null || !slot.Resources.Any())
            {
                return false;
            }

            ClinicParameters clinicParameters;
            SchedulingResourceAccess resourceAccess;
            GetParametersForSlot(slot, out clinicParameters, out resourceAccess);
            if (clinicParameters == null || resourceAccess == null)
            {
                return false;
            }

            if (!ActionCatalog.CanExecute("CanModifyAppointments", new object[] { resourceAccess }))
            {
                return false;
            }

            // The comparison is strict, so a slot starting exactly at the limit is refused.
            if (!slot.Start.IsBefore(GetFutureBookingDate(clinicParameters)))
            {
                return false;
            }

            if (ActionCatalog.CanExecute("CanMasterOverbookAppointments", new object[] { resourceAccess }) && State.CurrentViewMode != ScheduleViewMode.Month)
            {
                return true;
            }

            // Matches by weekday and time of day, so master slots act as a weekly template.
            // Example: master Monday 08:00–12:00 matches a Monday 11:30 slot in any week, but not
            // one at 12:00, because End must be later than the start.
            var matchingSlots = MasterSlot.Where(x => x.Resources[0].ResourceName == slot.Resources[0].ResourceName
                && x.Start.DayOfWeek == slot.Start.DayOfWeek
                && x.Start.TimeOfDay <= slot.Start.TimeOfDay
                && x.End.TimeOfDay > slot.Start.TimeOfDay).ToList();

            if (matchingSlots.Count > 0)
            {
                // Any matching access block with PreventAccess denies the slot, even when other
                // slots match.
                if (matchingSlots.OfType<AccessBlockSlot>().Any(x => x.PreventAccess))
                {
                    return false;
                }

                // On a holiday, ScheduleOnHolidays decides; when it has no value, control falls
                // through to false.
                if (matchingSlots.Any(x => x is HolidaySlot))
                {
                    if (clinicParameters.ScheduleOnHolidays.HasValue)
                    {
                        return clinicParameters.ScheduleOnHolidays.Value;
                    }
                }
                else
                {
                    return true;
                }
            }

            // With no matching master slot, creation is refused unless the overbook rule above
            // already returned true.
            return false;
        }

        #endregion

    } //end-class


} //end-namespace
