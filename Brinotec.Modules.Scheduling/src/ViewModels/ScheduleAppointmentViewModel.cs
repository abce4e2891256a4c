/*
 * Books a patient into a slot, or moves an existing appointment to another clinic at the same
 * time. Initialize reads ScheduleAppointmentParameters to fix the clinic, times and overbook flag.
 * It takes the patient from the old appointment, a waiting-list entry or copied data; with none of
 * these, the user finds a patient through the search and selection commands. The default command
 * validates and sends either a MigratePatientAppointment or a ScheduleAppointment. It always tells
 * the waiting list whether its entry was booked, and only a successful booking raises
 * AppointmentsChangedEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Books a patient into a slot of the schedule (ScheduleAppointment), or moves an
    /// appointment to another clinic at the same time (MigratePatientAppointment). Opened with
    /// ScheduleAppointmentParameters.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScheduleAppointmentViewModel : ScheduleEditViewModelBase
    {
        private DateTime? startTime;
        private DateTime endTime;
        private string otherInfo;
        private bool removePatientFromWaitingList;
        private ObservableCollection<PatientSearch> patientSearchResults;

        public ScheduleAppointmentViewModel()
        {
            Validator = new ScheduleAppointmentViewModelValidator();
            // Starts empty and is refilled by OnPatientSearch. PatientSelectedCommand receives the
            // item picked from these results.
            PatientSearchResults = new ObservableCollection<PatientSearch>();
            PatientSearchCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<AutoCompleteSearchCommandArgs>(OnPatientSearch);
            PatientSelectedCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<PatientSearch>(OnPatientSelected);
        }

        public ScheduleAppointmentParameters Parameters { get; private set; }

        public string ClinicId { get; private set; }

        public string ClinicName { get; private set; }

        public DateTime? StartTime
        {
            get { return startTime; }
            // StartTime revalidates on change but EndTime does not. LengthOfAppointment has no
            // setter, so its notification is raised by hand in Initialize.
            set { startTime = value; RaisePropertyChanged(() => StartTime); Validate(); }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { endTime = value; RaisePropertyChanged(() => EndTime); }
        }

        public int LengthOfAppointment
        {
            // Whole minutes between start and end, with fractions dropped: 10:00 to 10:20 gives
            // 20. With no start the length is 0.
            get { return StartTime.HasValue ? (int)(EndTime - StartTime.Value).TotalMinutes : 0; }
        }

        public string OtherInfo
        {
            get { return otherInfo; }
            set { otherInfo = value; RaisePropertyChanged(() => OtherInfo); Validate(); }
        }

        /// <summary>
        /// Set when the patient comes from the clinic's waiting list: booking takes him off it.
        /// </summary>
        public bool RemovePatientFromWaitingList
        {
            get { return removePatientFromWaitingList; }
            set { removePatientFromWaitingList = value; RaisePropertyChanged(() => RemovePatientFromWaitingList); }
        }

        public bool Overbook { get; private set; }

        public bool CanSearchPatient { get; private set; }

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return patientSearchResults; }
            set { patientSearchResults = value; RaisePropertyChanged(() => PatientSearchResults); }
        }

        public ICommand PatientSearchCommand { get; set; }

        public ICommand PatientSelectedCommand { get; set; }

        public override void Initialize(params object[] args)
        {
            Parameters = (ScheduleAppointmentParameters)args[0];
            var appointment = Parameters.NewAppointment;
            var resource = appointment.Resources.FirstOrDefault();

            // An explicit clinic ID wins. Otherwise it is the first resource name up to its first
            // hyphen, e.g. "7-B" gives "7"; with neither, ClinicId stays null.
            ClinicId = Parameters.ClinicId ?? (resource != null ? resource.ResourceName.Split('-')[0] : null);
            ClinicName = resource != null ? resource.DisplayName : null;
            StartTime = appointment.Start;
            EndTime = appointment.End;
            Overbook = Parameters.Overbook;
            // "Move" in the title marks the migrate path, which is chosen whenever an old
            // appointment is present.
            Title = (Parameters.OldAppointment != null ? "Move Appointment - " : "Schedule Appointment - ") + ClinicName + " (" + appointment.Start.ToString("g") + ")"
                    + (Overbook ? " - Overbook" : string.Empty);

            // Patient sources are tried in order: the old appointment (also keeping its other
            // info), then a waiting-list entry (which also sets RemovePatientFromWaitingList),
            // then copied appointment data. Only the first one that exists is used.
            if (Parameters.OldAppointment != null)
            {
                Patient = Parameters.OldAppointment.Patient;
                OtherInfo = Parameters.OldAppointment.Other;
            }
            else if (appointment.ClinicWaitingList != null)
            {
                Patient = appointment.ClinicWaitingList.Patient;
                RemovePatientFromWaitingList = true;
            }
            else if (Parameters.CopiedAppointmentData != null)
            {
                Patient = Parameters.CopiedAppointmentData.Patient;
                OtherInfo = Parameters.CopiedAppointmentData.OtherInfo;
            }

            // Searching is offered only when no patient came with the parameters.
            CanSearchPatient = Patient == null;
            RaisePropertyChanged(() => CanSearchPatient);
            RaisePropertyChanged(() => LengthOfAppointment);
            // Null is passed when no patient is known yet, and OnPatientSelected reloads once one
            // is picked.
            LoadPatientAppointments(Patient != null ? Patient.ID : null);
            // Tracking begins after all initial values are assigned, and then a validation pass
            // runs.
            BeginDirtyTracking();
            Validate();
        }

        private void OnPatientSearch(AutoCompleteSearchCommandArgs args)
        {
            // Queries patients with the text taken from the search args and fills
            // PatientSearchResults through SearchResults.Fill.
            SearchResults.Fill(DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", SearchResults.Text(args)), args, PatientSearchResults);
        }

        private void OnPatientSelected(PatientSearch item)
        {
            // A null selection is ignored and keeps the current patient.
            if (item == null)
            {
                return;
            }

            // A patient without an active record at the current division is refused: a notice is
            // raised and Patient stays unchanged.
            if (!item.RecordIsActive(AppContext.CurrentDivision.ID.ToString()))
            {
                ConfirmationRequest.Raise(new Confirmation
                    {
                        Content = "The selected patient is not registered at the division you are currently logged into.",
                        Title = "Patient does not have HRN"
                    });
                return;
            }

            // The chosen search result becomes the patient banner, and that patient's appointments
            // are loaded.
            Patient = item.ConvertToPatientBanner();
            LoadPatientAppointments(Patient.ID);
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing is sent while validation fails.
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            var old = Parameters.OldAppointment;
            IMessage message;
            // With an old appointment, the patient is migrated from its clinic to ClinicId at
            // StartTime, keeping the old purpose of visit when there is one. Otherwise a new
            // appointment is booked with the parameters' purpose of visit and the waiting-list
            // flag.
            if (old != null)
            {
                message = new MigratePatientAppointment
                    {
                        PatientId = Patient.ID,
                        ClinicId = old.ClinicId,
                        NewClinicId = ClinicId,
                        AppointmentDateTime = StartTime.Value,
                        LengthOfAppointment = LengthOfAppointment,
                        OtherInfo = OtherInfo,
                        PurposeOfVisitId = old.PurposeOfVisit != null ? old.PurposeOfVisit.Id : Parameters.PurposeOfVisitType,
                        Overbook = Overbook,
                        NumberOfSlots = Parameters.NumberOfSlots
                    };
            }
            else
            {
                message = new ScheduleAppointment
                    {
                        PatientId = Patient.ID,
                        ClinicId = ClinicId,
                        AppointmentDateTime = StartTime.Value,
                        LengthOfAppointment = LengthOfAppointment,
                        OtherInfo = OtherInfo,
                        PurposeOfVisitId = Parameters.PurposeOfVisitType,
                        NumberOfSlots = Parameters.NumberOfSlots,
                        Overbook = Overbook,
                        RemovePatientFromWaitingList = RemovePatientFromWaitingList
                    };
            }

            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    // Only the first response decides the outcome.
                    var succeeded = res[0].ResponseType == ResponseType.Success;
                    // Called before the success branch, so a waiting-list entry is told about
                    // failures as well as bookings.
                    PublishWaitingListResult(succeeded);
                    if (succeeded)
                    {
                        var changed = new AppointmentsChangedEvent { Status = AppointmentChangeStatus.Succeeded, Action = AppointmentChangeAction.Schedule };
                        // The change item carries the entity ID returned in the response and the
                        // patient's ID.
                        changed.Appointments.Add(new AppointmentChangeItem(res[0].EntityId, Patient.ID));
                        EventAggregator.Publish(changed);
                    }
                    else
                    {
                        // The error text is looked up by response code, and GetString returns null
                        // for an unknown code.
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // BeginInvoke queues the close, so it runs after completion has been
                    // signalled.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            // Cancelling reports the waiting-list entry as not scheduled before the popup closes.
            PublishWaitingListResult(false);
            PopupUseCaseService.CloseChildUseCase(this);
        }

        /// <summary>
        /// A waiting-list entry dragged onto the schedule goes back to its list unless it was
        /// booked.
        /// </summary>
        private void PublishWaitingListResult(bool scheduled)
        {
            // The null check on Parameters lets this run even if Initialize never did. Without a
            // waiting-list entry, nothing is published.
            var waitingListItem = Parameters != null ? Parameters.NewAppointment.ClinicWaitingList : null;
            if (waitingListItem != null)
            {
                EventAggregator.Publish(new WaitingListItemDragSuccessfulEvent
                    {
                        WaitingListItemId = waitingListItem.ID,
                        ClinicId = waitingListItem.Clinic.ID,
                        IsScheduled = scheduled
                    });
            }
        }

        public override string ToString()
        {
            return "Schedule Appointment";
        }
    }
}
