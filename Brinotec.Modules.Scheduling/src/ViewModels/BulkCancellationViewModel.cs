/*
 * Gathers one cancellation reason and remark for a batch of appointments and cancels them all in
 * one request. Initialize copies the appointments passed in and sets the title from their count.
 * It also loads the cached cancellation reasons and keeps the view busy until that load completes.
 * ExecuteDefaultCommand turns each appointment into its own CancelScheduledAppointment and sends
 * the array through MessageService. It then publishes one AppointmentsChangedEvent for the whole
 * batch, shows any error and closes the popup.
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
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// Cancels the appointments selected in a clinic's appointment list, all with one reason and
    /// remark (one CancelScheduledAppointment each, sent together). Opened with the list of
    /// appointments.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BulkCancellationViewModel : ScheduleEditViewModelBase
    {
        private string cancellationReasonId;
        private string cancellationRemarks;
        private List<CancellationReasons> cancellationReasons;

        public BulkCancellationViewModel()
        {
            Validator = new BulkCancellationViewModelValidator();
            Appointments = new List<Appointment>();
        }

        /// <summary>
        /// Starts as an empty list, so Count is usable before Initialize runs. Initialize replaces
        /// it with a copy of the argument.
        /// </summary>
        public List<Appointment> Appointments { get; private set; }

        public string CancellationReasonId
        {
            get { return cancellationReasonId; }
            // Only the reason runs Validate when it changes. Editing the remarks leaves the last
            // validation result as it is.
            set { cancellationReasonId = value; RaisePropertyChanged(() => CancellationReasonId); Validate(); }
        }

        public string CancellationRemarks
        {
            get { return cancellationRemarks; }
            set { cancellationRemarks = value; RaisePropertyChanged(() => CancellationRemarks); }
        }

        public List<CancellationReasons> CancellationReasons
        {
            get { return cancellationReasons; }
            set { cancellationReasons = value; RaisePropertyChanged(() => CancellationReasons); }
        }

        public override void Initialize(params object[] args)
        {
            // args[0] must be a sequence of Appointment, or the cast throws. ToList fixes the set,
            // so a title such as "Cancel 3 Appointment(s)" matches exactly what is later sent.
            Appointments = ((IEnumerable<Appointment>)args[0]).ToList();
            RaisePropertyChanged(() => Appointments);
            Title = "Cancel " + Appointments.Count + " Appointment(s)";

            IsBusy = true;
            // Reasons are sorted by name for the picker. Dirty tracking and the first validation
            // run in the completion callback, after the list has been assigned.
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
            // Nothing is sent when validation fails or the list is empty, so an empty batch never
            // reaches MessageService.
            if (!Validate() || Appointments.Count == 0)
            {
                return;
            }

            IsBusy = true;
            // Builds one message per appointment, all sharing the chosen reason and remarks. Each
            // appointment is identified by patient, clinic and appointment date-time, not by its
            // ID.
            var messages = Appointments.Select(x => (IMessage)new CancelScheduledAppointment
                {
                    PatientId = x.Patient.ID,
                    ClinicId = x.ClinicId,
                    AppointmentDateTime = x.AppointmentDateTime,
                    CancellationReasonId = CancellationReasonId,
                    CancellationRemarks = CancellationRemarks
                }).ToArray();

            // The completion handler also clears IsBusy, so the busy state ends even if the
            // sequence completes without a result.
            MessageService.Execute(messages).Subscribe(res =>
                {
                    IsBusy = false;
                    // The status for the whole batch is taken from the first response. Every
                    // appointment is then listed under that one status with the
                    // clinic-cancellation action.
                    var changed = new AppointmentsChangedEvent
                        {
                            Status = res[0].ResponseType == ResponseType.Success ? AppointmentChangeStatus.Succeeded : AppointmentChangeStatus.Failed,
                            Action = AppointmentChangeAction.CancelledByClinic
                        };
                    Appointments.ForEach(x => changed.Appointments.Add(new AppointmentChangeItem(x.ID, x.Patient.ID)));
                    EventAggregator.Publish(changed);

                    if (res[0].ResponseType != ResponseType.Success)
                    {
                        // The response code is used as a resource key in SchedulingErrorStrings to
                        // get the text that is shown.
                        WorkspaceService.ShowError(ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Closing is queued on the dispatcher instead of run inline. The completion
                    // observer is signalled right after it is queued.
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
            return "Bulk Cancellation";
        }
    }
}
