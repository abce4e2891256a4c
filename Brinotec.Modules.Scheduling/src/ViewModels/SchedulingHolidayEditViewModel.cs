/*
 * Backs the popup that adds or edits a holiday. Initialize picks the mode from its arguments: with
 * an id it loads the holiday from "FederalHolidays" and shows busy until the query ends, and
 * without one it starts a new holiday dated today. Setting the name or date revalidates the form.
 * Saving sends an EditHoliday or AddHoliday message, depending on whether the holiday already has
 * an ID, and closes the popup once the message call completes. Cancel asks for confirmation when
 * there are unsaved changes.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common;
    using Brinotec.Common.Messages;
    using Brinotec.Modules.Scheduling.Events;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Resources;
    using Brinotec.Modules.Scheduling.Validators;
    #endregion

    /// <summary>
    /// With the NonShared policy, MEF creates a new instance for each import, so every popup gets
    /// its own form state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SchedulingHolidayEditViewModel : PopupValidatingViewModel
    {
        private string holidayName;
        private DateTime holidayDate;
        private string title;
        /// <summary>
        /// Holds either the loaded entity or a fresh one, and its ID decides between editing and
        /// adding when saving.
        /// </summary>
        private Holiday holiday;
        private bool canEdit;

        public SchedulingHolidayEditViewModel()
        {
            // Both branches of Initialize replace this title.
            this.Title = "Edit Holiday";

            // Validate(), called from the property setters and before saving, checks the form
            // against this validator.
            this.Validator = new HoidayEditViewModelValidator();
        }

        public string HolidayName
        {
            get { return this.holidayName; }
            set
            {
                this.holidayName = value;
                this.RaisePropertyChanged(() => this.HolidayName);
                // Validation runs on every assignment, including the ones made while loading, so
                // errors stay current.
                this.Validate();
            }
        }

        public DateTime HolidayDate
        {
            get { return this.holidayDate; }
            set
            {
                this.holidayDate = value;
                this.RaisePropertyChanged(() => this.HolidayDate);
                this.Validate();
            }
        }

        public override string ToString()
        {
            return "Holiday Configuration";
        }

        public override void Initialize(params object[] args)
        {
            // These are the add-mode defaults; the branch below overrides them when an id is
            // passed.
            this.CanEdit = true;
            this.Title = "Add Holiday";

            base.Initialize(args);

            if (args.Any())
            {
                // Only the first argument is read, and it is turned into a string to form the item
                // key.
                var holidayId = args[0];
                this.IsBusy = true;
                this.CanEdit = false;
                this.Title = "Edit Holiday";

                // Busy is cleared on completion or when the query fails.
                this.DataQueryService.GetDataItem<Holiday>("FederalHolidays", holidayId.ToString())
                    .Subscribe(
                    x =>
                    {
                        this.Holiday = x;
                        this.HolidayName = x.Name;
                        this.HolidayDate = x.DateTime;
                        // Values loaded after tracking began are not a user change.
                        this.IsDirty = false;
                    },
                    ex =>
                    {
                        this.IsBusy = false;
                        this.RaiseErrorNotification(this.ToString(), ex.Message, null);
                    },
                    () => { this.IsBusy = false; });
            }
            else
            {
                // A new Holiday has no ID, so a save from this state sends AddHoliday.
                this.Holiday = new Holiday { DateTime = DateTime.Today };
                this.HolidayDate = DateTime.Today;
            }

            // Tracking starts after the add-mode defaults are assigned, but the edit-mode query
            // may still complete after this point.
            BeginDirtyTracking();
        }

        /// <summary>
        /// A new list is built for each save.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Saving a form with no changes does nothing and leaves the popup open.
            if (!this.IsDirty)
            {
                return;
            }

            if (!this.Validate())
            {
                return;
            }

            this.Messages = new List<IMessage>();

            // A null ID marks a holiday that is not stored yet, such as the one created in the add
            // branch of Initialize.
            if (this.Holiday.ID != null)
            {
                this.Messages.Add(new EditHoliday { HolidayId = this.Holiday.ID, HolidayName = this.HolidayName, HolidayDate = this.HolidayDate });
            }
            else
            {
                this.Messages.Add(new AddHoliday { HolidayDate = this.HolidayDate, HolidayName = HolidayName });
            }

            this.MessageService.Execute(this.Messages.ToArray()).Subscribe(
                res =>
                {
                    // Only one message is sent, so the first response is the one for this save.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        // A success that returns no entity id publishes no change event.
                        if (!string.IsNullOrEmpty(res[0].EntityId))
                        {
                            this.EventAggregator.Publish(new SchedulingHolidayChangedEvent());
                        }
                    }
                    else
                    {
                        // The response code serves as the resource key for the localized error
                        // text.
                        string message = res[0].ResponseCode;

                        this.RaiseErrorNotification(this.ToString(), SchedulingErrorStrings.ResourceManager.GetString(message), null);
                    }

                    // The observer is completed after every response, whether it succeeded or not.
                    this.DefaultCommandCompletedObserver.OnCompleted();
                },
                ex =>
                {
                    this.IsBusy = false;
                    this.RaiseErrorNotification(this.ToString(), ex.Message, null);
                    this.DefaultCommandCompletedObserver.OnCompleted();
                },
                () =>
                {
                    this.IsBusy = false;
                    // The close is queued on the UI dispatcher rather than run directly inside the
                    // completion callback.
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.PopupUseCaseService.CloseChildUseCase(this));
                });
        }

        protected override void ExecuteCancelCommand()
        {
            // If the user declines the confirmation, the popup stays open with its edits.
            if (this.IsDirty)
            {
                this.ConfirmationRequest.Raise(
                        this.ConfirmationItem,
                        conf =>
                        {
                            if (conf.Confirmed)
                            {
                                this.PopupUseCaseService.CloseChildUseCase(this);
                            }
                        });
            }
            else
            {
                this.PopupUseCaseService.CloseChildUseCase(this);
            }
        }

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }

        public Holiday Holiday
        {
            get { return this.holiday; }
            set
            {
                this.holiday = value;
                this.RaisePropertyChanged(() => this.Holiday);
            }
        }

        public bool CanEdit
        {
            get { return this.canEdit; }
            set
            {
                this.canEdit = value;
                this.RaisePropertyChanged(() => this.CanEdit);
            }
        }
    }
}
