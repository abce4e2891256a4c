/*
 * Records a patient's arrival for one appointment and sends it as one CheckInAppointment. The data
 * covers check-in time, other info, an optional clinic stop code and a visit provider. Initialize
 * fills defaults from the appointment and asks ParameterService for the clinic's parameters. Those
 * parameters give the multiple-stop-code and provider-required flags and the provider list, and
 * the active clinic stop codes are loaded alongside. Each edit of the four inputs revalidates, and
 * dirty tracking starts once the stop codes have loaded. On submit the result is published as a
 * check-in change, an error is shown on failure and the popup closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Checks the patient of one appointment in (CheckInAppointment). Opened with the
    /// appointment as a ScheduleViewAppointment.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CheckInAppointmentViewModel : ScheduleEditViewModelBase
    {
        private DateTime checkinTime;
        private string otherInfo;
        private ReferenceData selectedClinicStopCode;
        private ClinicProvider selectedProvider;
        /// <summary>
        /// These two flags are set only by SetClinicParameters; this class never reads them itself.
        /// </summary>
        private bool multipleClinicCodesUsed;
        private bool visitProviderRequired;
        private List<ReferenceData> clinicStopCodes;
        private List<ClinicProvider> providers;

        public CheckInAppointmentViewModel()
        {
            Validator = new CheckInAppointmentViewModelValidator();
        }

        public Appointment Appointment { get; set; }

        /// <summary>
        /// When the patient arrived; it must be on the appointment's day and not later than now.
        /// </summary>
        public DateTime CheckinTime
        {
            get { return checkinTime; }
            set { checkinTime = value; RaisePropertyChanged(() => CheckinTime); Validate(); }
        }

        public string OtherInfo
        {
            get { return otherInfo; }
            set { otherInfo = value; RaisePropertyChanged(() => OtherInfo); Validate(); }
        }

        public ReferenceData SelectedClinicStopCode
        {
            get { return selectedClinicStopCode; }
            set { selectedClinicStopCode = value; RaisePropertyChanged(() => SelectedClinicStopCode); Validate(); }
        }

        public ClinicProvider SelectedProvider
        {
            get { return selectedProvider; }
            set { selectedProvider = value; RaisePropertyChanged(() => SelectedProvider); Validate(); }
        }

        /// <summary>
        /// The clinic records visits under several stop codes, so one must be chosen.
        /// </summary>
        public bool MultipleClinicCodesUsed
        {
            get { return multipleClinicCodesUsed; }
            set { multipleClinicCodesUsed = value; RaisePropertyChanged(() => MultipleClinicCodesUsed); }
        }

        public bool VisitProviderRequired
        {
            get { return visitProviderRequired; }
            set { visitProviderRequired = value; RaisePropertyChanged(() => VisitProviderRequired); }
        }

        public List<ReferenceData> ClinicStopCodes
        {
            get { return clinicStopCodes; }
            set { clinicStopCodes = value; RaisePropertyChanged(() => ClinicStopCodes); }
        }

        public List<ClinicProvider> Providers
        {
            get { return providers; }
            set { providers = value; RaisePropertyChanged(() => Providers); }
        }

        public override void Initialize(params object[] args)
        {
            var appointment = (ScheduleViewAppointment)args[0];
            Appointment = appointment.AppointmentData;
            Patient = Appointment.Patient;
            Title = "Check In - " + Appointment.Clinic.Name + " (" + appointment.Start.ToString("g") + ")";
            // Each of these setters already runs Validate. Validation runs again after the stop
            // codes have loaded.
            OtherInfo = Appointment.Other;
            // Defaults to the scheduled time when that time is still ahead or the appointment is
            // not today, and otherwise to now. For example, with an appointment today at 09:00,
            // now 08:30 gives 09:00 and now 10:15 gives 10:15. An appointment dated yesterday
            // gives its scheduled time.
            CheckinTime = DateTime.Now < Appointment.AppointmentDateTime || DateTime.Now.Date != Appointment.AppointmentDateTime.Date
                              ? Appointment.AppointmentDateTime
                              : DateTime.Now;

            // SetClinicParameters is passed in as a callback. It is also called directly when
            // parameters come back at once, so it may run more than once. A null result leaves the
            // flags and providers at their defaults here.
            var parameters = ParameterService.GetParameters(Appointment.ClinicId, SetClinicParameters);
            if (parameters != null)
            {
                SetClinicParameters(parameters);
            }

            IsBusy = true;
            // Only active stop codes are offered. BeginDirtyTracking and Validate wait for the
            // list to complete.
            Ref.ClinicStop.Subscribe(list => ClinicStopCodes = list.Where(x => !x.Inactive).ToList(), () =>
                {
                    IsBusy = false;
                    BeginDirtyTracking();
                    Validate();
                });
        }

        /// <summary>
        /// ClinicParameters and its Providers must not be null, because the flags are read from it
        /// and ToList is called on the collection.
        /// </summary>
        private void SetClinicParameters(SchedulingResourceParameters parameters)
        {
            MultipleClinicCodesUsed = parameters.ClinicParameters.MultipleClinicCodesUsed;
            VisitProviderRequired = parameters.ClinicParameters.VisitProviderRequired;
            Providers = parameters.ClinicParameters.Providers.ToList();
            // The default provider is picked only while nothing is selected, so a repeated call
            // keeps the current choice.
            if (SelectedProvider == null)
            {
                // FirstOrDefault gives null when no provider has DefaultProvider set to true.
                SelectedProvider = Providers.FirstOrDefault(x => x.DefaultProvider == true);
            }
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }

            IsBusy = true;
            // Optional choices are sent as null when absent: no stop code, no provider, a provider
            // without a Provider entry, or no purpose of visit. Unlike a cancellation, the
            // appointment ID is sent too.
            var message = new CheckInAppointment
                {
                    AppointmentId = Appointment.ID,
                    ClinicId = Appointment.ClinicId,
                    PatientId = Appointment.Patient.ID,
                    AppointmentDateTime = Appointment.AppointmentDateTime,
                    CheckinTime = CheckinTime,
                    ClinicStopCode = SelectedClinicStopCode != null ? SelectedClinicStopCode.Id : null,
                    OtherInfo = OtherInfo,
                    ProviderId = SelectedProvider != null && SelectedProvider.Provider != null ? SelectedProvider.Provider.Id : null,
                    PurposeOfVisit = Appointment.PurposeOfVisit != null ? Appointment.PurposeOfVisit.Id : null
                };

            // The completion handler also clears IsBusy, so the busy state ends even without a
            // result.
            MessageService.Execute(message).Subscribe(res =>
                {
                    IsBusy = false;
                    // Success is read from the first response only and is published with the
                    // CheckIn action.
                    PublishChange(Appointment, res[0].ResponseType == ResponseType.Success, AppointmentChangeAction.CheckIn);
                    if (res[0].ResponseType != ResponseType.Success)
                    {
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Closing is queued on the dispatcher. The completion observer is signalled
                    // right after it is queued.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public override string ToString()
        {
            return "Check In Appointment";
        }
    }
}
