/*
 * Reschedules by pairing a cancellation of the old appointment with a booking of the new slot, and
 * sends both in one Execute call. Initialize reads the parameters, fills the display values and
 * the prefilled other-info text, and loads the patient's appointments and the cached cancellation
 * reasons. Only when that load completes does it start dirty tracking and validate. The default
 * command validates again, builds the two messages and counts the pair as successful only if every
 * response succeeded. It then publishes the change and closes the popup, while Cancel publishes a
 * failed change instead.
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
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Moves an appointment to a new time: the old one is cancelled with a reason
    /// (CancelScheduledAppointment) and the new one booked (ScheduleAppointment), both in one
    /// request. Opened with ScheduleAppointmentParameters holding the old appointment.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReScheduleAppointmentViewModel : ScheduleEditViewModelBase
    {
        private string cancellationReasonId;
        private string cancellationRemarks;
        private string newAppointmentOtherInfo;
        /// <summary>
        /// Filled from the cached CancellationReasons data, sorted by name.
        /// </summary>
        private List<CancellationReasons> cancellationReasons;

        public ReScheduleAppointmentViewModel()
        {
            Validator = new ReScheduleAppointmentViewModelValidator();
        }

        public ScheduleAppointmentParameters Parameters { get; private set; }

        public Appointment OldAppointment { get; private set; }

        public DateTime NewStartTime { get; private set; }

        public DateTime NewEndTime { get; private set; }

        public string NewClinicName { get; private set; }

        public string CancellationReasonId
        {
            get { return cancellationReasonId; }
            set { cancellationReasonId = value; RaisePropertyChanged(() => CancellationReasonId); Validate(); }
        }

        public string CancellationRemarks
        {
            get { return cancellationRemarks; }
            set { cancellationRemarks = value; RaisePropertyChanged(() => CancellationRemarks); Validate(); }
        }

        public string NewAppointmentOtherInfo
        {
            get { return newAppointmentOtherInfo; }
            set { newAppointmentOtherInfo = value; RaisePropertyChanged(() => NewAppointmentOtherInfo); Validate(); }
        }

        public List<CancellationReasons> CancellationReasons
        {
            get { return cancellationReasons; }
            set { cancellationReasons = value; RaisePropertyChanged(() => CancellationReasons); }
        }

        public override void Initialize(params object[] args)
        {
            Parameters = (ScheduleAppointmentParameters)args[0];
            OldAppointment = Parameters.OldAppointment;
            // The first resource of the target slot, if there is one, decides the new clinic name.
            // Without a resource, the old appointment's clinic is shown.
            var resource = Parameters.NewAppointment.Resources.FirstOrDefault();
            NewStartTime = Parameters.NewAppointment.Start;
            NewEndTime = Parameters.NewAppointment.End;
            NewClinicName = resource != null ? resource.DisplayName : OldAppointment.Clinic.Name;
            Patient = OldAppointment.Patient;
            // Prefilled with the old appointment's other info. This happens before dirty tracking
            // starts, so it is not counted as an edit.
            NewAppointmentOtherInfo = OldAppointment.Other;
            Title = "Reschedule Appointment - " + NewClinicName + " (" + NewStartTime.ToString("g") + ")" + (Parameters.Overbook ? " - Overbook" : string.Empty);
            // These properties have private setters that raise no notification, so the change is
            // announced here by hand.
            RaisePropertyChanged(() => OldAppointment);
            RaisePropertyChanged(() => NewStartTime);
            RaisePropertyChanged(() => NewClinicName);

            LoadPatientAppointments(Patient.ID);
            // Busy stays set until the cancellation reasons finish loading. The completion handler
            // then clears it, starts dirty tracking and validates, so the reasons and prefilled
            // values are in place first.
            IsBusy = true;
            DataQueryService.GetCachedDataItems<CancellationReasons>("CancellationReasons").Subscribe(
                list => CancellationReasons = list.OrderBy(x => x.Name).ToList(),
                () =>
                    {
                        IsBusy = false;
                        BeginDirtyTracking();
                        Validate();
                    });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing is sent while any rule fails.
            if (!Validate())
            {
                return;
            }

            var resource = Parameters.NewAppointment.Resources.FirstOrDefault();
            // The clinic ID is the part of the resource name before the first hyphen, e.g. "12-AM"
            // gives "12". With no resource, the old clinic is reused.
            var clinicId = resource != null ? resource.ResourceName.Split('-')[0] : OldAppointment.ClinicId;

            IsBusy = true;
            // The cancellation comes first in the array and the booking second, and both use the
            // old appointment's patient. The length is cast to whole minutes: a slot from 09:00 to
            // 09:45 gives 45. The purpose of visit falls back to the parameters' type when the old
            // appointment has none.
            var messages = new IMessage[]
                {
                    new CancelScheduledAppointment
                        {
                            PatientId = OldAppointment.Patient.ID,
                            ClinicId = OldAppointment.ClinicId,
                            AppointmentDateTime = OldAppointment.AppointmentDateTime,
                            CancellationReasonId = CancellationReasonId,
                            CancellationRemarks = CancellationRemarks
                        },
                    new ScheduleAppointment
                        {
                            PatientId = OldAppointment.Patient.ID,
                            ClinicId = clinicId,
                            AppointmentDateTime = NewStartTime,
                            LengthOfAppointment = (int)(NewEndTime - NewStartTime).TotalMinutes,
                            OtherInfo = NewAppointmentOtherInfo,
                            PurposeOfVisitId = OldAppointment.PurposeOfVisit != null ? OldAppointment.PurposeOfVisit.Id : Parameters.PurposeOfVisitType,
                            NumberOfSlots = Parameters.NumberOfSlots,
                            Overbook = Parameters.Overbook
                        }
                };

            MessageService.Execute(messages).Subscribe(res =>
                {
                    IsBusy = false;
                    // One failed message makes the whole reschedule count as failed.
                    var succeeded = res.All(x => x.ResponseType == ResponseType.Success);
                    // Published against the old appointment with the Schedule action, whatever the
                    // outcome.
                    PublishChange(OldAppointment, succeeded, AppointmentChangeAction.Schedule);
                    if (!succeeded)
                    {
                        // Only the first failing response's code is shown, even if both messages
                        // failed.
                        var failed = res.First(x => x.ResponseType != ResponseType.Success);
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(failed.ResponseCode));
                    }

                    // Queued on the dispatcher, so the close runs after this callback returns.
                    Deployment.Current.Dispatcher.BeginInvoke(() => PopupUseCaseService.CloseChildUseCase(this));
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
        }

        protected override void ExecuteCancelCommand()
        {
            // Cancelling publishes a not-succeeded Schedule change for the old appointment before
            // closing.
            PublishChange(OldAppointment, false, AppointmentChangeAction.Schedule);
            PopupUseCaseService.CloseChildUseCase(this);
        }

        public override string ToString()
        {
            return "Reschedule Appointment";
        }
    }
}
