/*
 * Returns an out-of-service bed to service from a popup. Initialize takes a BedWrapper as its
 * first argument, copies its room-bed and ward ids, and looks for the bed's open inactivation
 * record, meaning one with no return date. If there is no open record, it looks for a return
 * scheduled for today and raises a confirmation. The default command validates, then sends a
 * ReactivateBed message only when an open record exists. On an Ok response it publishes
 * RoombedActivationChangedEvent, otherwise it shows an error, and in both cases it closes the
 * popup. Cancel asks for confirmation only when the view model is dirty.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using FluentValidation;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Resources;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Services;
using System.Windows.Controls;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReactivateBedViewModel : AdtEditViewModelBase
    {
        /// <summary>
        /// Return date of the record scheduled for today, found in Initialize; it stays the default
        /// DateTime when no such record exists, and is reused by the default command's confirmation
        /// text.
        /// </summary>
        DateTime bedSetToReturnOn;
        private DateTime returnToServiceDate;

        private long roomBedId;
        private long wardId;
        private OutOfServiceDate inactivationRecord;

        public ReactivateBedViewModel()
        {
            // The validator is assigned before the date because the ReturnToServiceDate setter
            // calls Validate().
            Validator = new ReactivateBedViewModelValidator();
            ReturnToServiceDate = DateTime.Today;
        }

        public override void Initialize(params object[] args)
        {
            // A first argument that is not a BedWrapper gives null here and leaves the ids at 0
            // and InactivationRecord null, so the default command will only show the confirmation.
            BedWrapper bed = args[0] as BedWrapper;

            if (bed == null)
                return;

            this.RoomBedId = bed.RoomBedId;
            this.WardId = bed.WardLocationId;
            Title = "Reactivate Bed: " + bed.Name;

            // The open inactivation is the first record with no return date; if there are several,
            // sequence order decides which one is used.
            this.InactivationRecord = bed.OutOfServiceDates.FirstOrDefault(x => !x.ReturnToServiceDate.HasValue);
            if (this.InactivationRecord == null)
            {
                // Only a return date of exactly today is matched; if none exists this is null and
                // no warning is shown here.
                var futureReactivation = bed.OutOfServiceDates.FirstOrDefault(x => x.ReturnToServiceDate.HasValue && x.ReturnToServiceDate.Value.Date == DateTime.Today);
                if (futureReactivation == null)
                    return;
                // Only the date part is shown, formatted with the current culture's short date
                // pattern.
                bedSetToReturnOn = futureReactivation.ReturnToServiceDate.Value;
                ConfirmationRequest.Raise(new Confirmation{Title = "Reactivate Bed", Content = "This bed is set to be reactivated after " + bedSetToReturnOn.Date.ToShortDateString()});
            }
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!Validate())
            {
                return;
            }
            // Without an open record there is nothing to close, so no message is sent and the user
            // sees the scheduled-return confirmation instead.
            if (this.InactivationRecord != null)
            {
                IsBusy = true;

                // RoomBedId is sent as its decimal string, so 1234 becomes "1234"; the comment is
                // carried over from the inactivation record rather than entered in this popup.
                var message = new ReactivateBed
                {
                    RoomBedId = this.RoomBedId.ToString(),
                    OutOfServiceDateId = InactivationRecord.ID,
                    Comments = InactivationRecord.Comment,
                    ReturnToServiceDate = ReturnToServiceDate
                };

                // Only the first response is inspected; IsBusy is cleared both when the response
                // arrives and on completion.
                MessageService.Execute(message).Subscribe(resp =>
                {
                    IsBusy = false;

                    if (resp[0].ResponseType == ResponseType.Ok)
                    {
                        EventAggregator.Publish(new RoombedActivationChangedEvent(this.WardId, this.RoomBedId, true));
                    }
                    else
                    {
                        //error case
                        string resourceKey = resp[0].ResponseCode;
                        // The raw response code is passed straight through as the error key,
                        // together with the ToString() text.
                        WorkspaceService.ShowError(ToString(), resourceKey);
                    }

                    //Close popup From It's Own UI Thread
                    Deployment.Current.Dispatcher.BeginInvoke(
                        delegate
                        {
                            PopupUseCaseService.CloseChildUseCase(this);
                        }
                    );

                    // The completion observer is signalled on both the success and the error path.
                    DefaultCommandCompletedObserver.OnCompleted();
                }, () => IsBusy = false);
            }
            else
            {
                ConfirmationRequest.Raise(new Confirmation { Title = "Reactivate Bed", Content = "This bed is set to be reactivated after " + bedSetToReturnOn.Date.ToShortDateString() });
            }
        }

        protected override void ExecuteCancelCommand()
        {
            // When IsDirty, the popup closes only if the user confirms ConfirmationItem; otherwise
            // it closes at once.
            if (IsDirty)
            {
                ConfirmationRequest.Raise(ConfirmationItem,
                conf =>
                {
                    if (conf.Confirmed)
                    {
                        PopupUseCaseService.CloseChildUseCase(this);
                    }
                });
            }
            else
            {
                PopupUseCaseService.CloseChildUseCase(this);
            }
        }

        public override string ToString()
        {
            return "Reactivate Bed";
        }

        #region Properties

        public DateTime ReturnToServiceDate
        {
            get { return returnToServiceDate; }
            // Every assignment triggers validation, including the constructor's initial
            // DateTime.Today.
            set { returnToServiceDate = value; RaisePropertyChanged(() => ReturnToServiceDate); Validate(); }
        }

        public long RoomBedId
        {
            get { return roomBedId; }
            set { roomBedId = value; RaisePropertyChanged(() => RoomBedId); }
        }

        public long WardId
        {
            get { return wardId; }
            set { wardId = value; RaisePropertyChanged(() => WardId); }
        }
        public OutOfServiceDate InactivationRecord
        {
            get { return inactivationRecord; }
            set { inactivationRecord = value; RaisePropertyChanged(() => InactivationRecord); }
        }
        #endregion
    }

    public class ReactivateBedViewModelValidator : AbstractValidator<ReactivateBedViewModel>
    {
        public ReactivateBedViewModelValidator()
        {
            // NotEmpty rejects the default DateTime value, so the Today set in the constructor
            // passes while an unset date fails.
            RuleFor(vm => vm.ReturnToServiceDate)
                .NotEmpty()
                .NotNull()
                .WithName("Return to Service Date")
                .WithMessage(ValidationResources.RequiredField);
        }
    }
}
