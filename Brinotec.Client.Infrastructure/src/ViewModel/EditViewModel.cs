/*
 * Base for edit screens that track unsaved changes and guard leaving them. After
 * BeginDirtyTracking, any property change except the focus, busy, dirty and lookup-tuning
 * properties sets IsDirty. When Prism asks to confirm navigation, a dirty kept-alive screen raises
 * PendingConfirmationRequest and holds the callback until OnContinuationConfirmation answers it.
 * The cancel command prompts through ConfirmationRequest instead. Clearing KeepAlive before
 * continuing lets the region drop the view, and a DivisionChangedEvent subscription removes the
 * view from its region directly.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.InteractionRequest;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    using Microsoft.Practices.Prism.Regions;

    public abstract class EditViewModel : ValidatingViewModel
    {
        private bool setDefaultFocus;

        private bool setSecondaryFocus;

        private int minPrefixLength;

        private int minPopulateDelay;

        /// <summary>
        /// Read once in Initialize, so a derived class must set it before navigation first reaches
        /// the view model, for example in its constructor.
        /// </summary>
        protected bool ShouldCloseOnDivisionChange = true;

        protected EditViewModel()
        {
            this.PendingConfirmationRequest = new InteractionRequest<PendingConfirmation>();
            this.ConfirmationRequest = new InteractionRequest<Confirmation>();
            this.ErrorNotificationRequest = new InteractionRequest<Confirmation>();
            this.isDirty = false;

            // These setters raise PropertyChanged, but dirty tracking is not subscribed yet, and
            // both names are excluded from it anyway.
            this.MinPrefixLength = 2;
            this.MinPopulateDelay = 300;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            if (this.ShouldCloseOnDivisionChange)
            {
                // Initialize runs only on the first navigation, after the base has set
                // ParentRegion, so this subscription is made once per instance.
                this.EventAggregator.Subscribe<DivisionChangedEvent>(this.OnDivisionChanged);
            }
        }

        /// <summary>
        /// Only if the first active view in the parent region is bound to this view model is it
        /// removed; the journal is then cleared so back navigation cannot return to it.
        /// </summary>
        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            object activeView = null;
            if (this.ParentRegion != null)
            {
                activeView = this.ParentRegion.ActiveViews.FirstOrDefault();
            }
            if (activeView != null)
            {
                var view = activeView as FrameworkElement;
                if (this == view.DataContext)
                {
                    this.ParentRegion.Remove(activeView);
                    this.NavigationJournal.Clear();
                }
            }
        }

        /// <summary>
        /// Property changes raised before this call never set IsDirty, so call it once the initial
        /// values are in place.
        /// </summary>
        protected void BeginDirtyTracking()
        {
            base.BeginDirtyTracking();
            this.PropertyChanged += this.OnPropertyChanged;
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Names are compared as RaisePropertyChanged produces them. The excluded names are
            // view state, so focus, busy or lookup settings never count as an edit. IsDirty is
            // excluded too, so its own notification does not re-enter here.
            if (args.PropertyName != "IsDirty" && args.PropertyName != "IsBusy" && args.PropertyName != "SetDefaultFocus" && args.PropertyName != "SetSecondaryFocus" && args.PropertyName != "MinPrefixLength" && args.PropertyName != "MinPopulateDelay")
            {
                this.IsDirty = true;
            }
        }

        public bool SetDefaultFocus
        {
            get
            {
                return this.setDefaultFocus;
            }

            set
            {
                this.setDefaultFocus = value;
                this.RaisePropertyChanged(() => this.SetDefaultFocus);
            }
        }

        public bool SetSecondaryFocus
        {
            get
            {
                return this.setSecondaryFocus;
            }

            set
            {
                this.setSecondaryFocus = value;
                this.RaisePropertyChanged(() => this.SetSecondaryFocus);
            }
        }

        public int MinPrefixLength
        {
            get
            {
                return this.minPrefixLength;
            }

            set
            {
                this.minPrefixLength = value;
                this.RaisePropertyChanged(() => this.MinPrefixLength);
            }
        }

        public int MinPopulateDelay
        {
            get
            {
                return this.minPopulateDelay;
            }

            set
            {
                this.minPopulateDelay = value;
                this.RaisePropertyChanged(() => this.MinPopulateDelay);
            }
        }

        private bool isDirty;

        protected bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                // Assigning the current value raises nothing, so a run of edits notifies only on
                // the first change to true.
                if (this.isDirty == value)
                {
                    return;
                }

                this.isDirty = value;
                this.RaisePropertyChanged(() => this.IsDirty);
            }
        }

        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        public InteractionRequest<PendingConfirmation> PendingConfirmationRequest { get; set; }

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        protected Action<bool> ContinuationCallback { get; set; }

        /// <summary>
        /// Only a kept-alive dirty screen prompts. The callback is stored because the answer
        /// arrives later in OnContinuationConfirmation. Otherwise KeepAlive is cleared so the
        /// region can remove the view after navigation leaves it, and navigation proceeds at once.
        /// </summary>
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            if (this.KeepAlive && this.IsDirty)
            {
                this.ContinuationCallback = continuationCallback;
                this.PendingConfirmationRequest.Raise(this.PendingConfirmationItem, this.OnContinuationConfirmation);
            }
            else
            {
                this.KeepAlive = false;
                continuationCallback(true);
            }
        }

        /// <summary>
        /// Pended keeps KeepAlive true, so the view and its edits stay in the region, and records
        /// PendingTaskItem with the workspace when one is supplied. Confirmed discards by clearing
        /// KeepAlive. Any other answer passes false, which cancels the navigation. Pended is
        /// checked first, so it wins when both flags are set.
        /// </summary>
        protected virtual void OnContinuationConfirmation(PendingConfirmation conf)
        {
            if (conf.Pended)
            {
                if (this.PendingTaskItem != null)
                {
                    this.WorkspaceService.AddPendingTask(this.PendingTaskItem);
                }

                this.ContinuationCallback(true);
            }
            else if (conf.Confirmed)
            {
                this.KeepAlive = false;
                this.ContinuationCallback(true);
            }
            else
            {
                this.ContinuationCallback(false);
            }
        }

        /// <summary>
        /// Null or empty content falls back to the text "Error!". The callback overload is used
        /// only when a callback is given.
        /// </summary>
        protected virtual void RaiseErrorNotification(string title, string content, Action<Confirmation> confirmationCallback = null)
        {
            Confirmation notification = new Confirmation
            {
                Title = title,
                Content = string.IsNullOrEmpty(content) ? "Error!" : content
            };

            if (confirmationCallback == null)
            {
                this.ErrorNotificationRequest.Raise(notification);
            }
            else
            {
                this.ErrorNotificationRequest.Raise(notification, confirmationCallback);
            }
        }

        /// <summary>
        /// A declined prompt leaves the screen as it is. After a confirmed prompt, KeepAlive is
        /// already false when GoBack's navigation reaches ConfirmNavigationRequest, so the user is
        /// not asked again.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (this.IsDirty)
            {
                this.ConfirmationRequest.Raise(
                this.ConfirmationItem, conf =>
                {
                    if (conf.Confirmed)
                    {
                        this.KeepAlive = false;
                        this.GoBack();
                    }
                });
            }
            else
            {
                this.KeepAlive = false;
                this.GoBack();
            }
        }

        /// <summary>
        /// Gets the pending task create request item.
        /// </summary>
        /// <value>
        /// The pending task.
        /// </value>
        protected virtual PendingTaskNavigationItem PendingTaskItem
        {
            // Null here, so the pended path adds no task unless a derived class overrides this.
            get
            {
                return null;
            }
        }

        protected virtual PendingConfirmation PendingConfirmationItem
        {
            // Built anew on each read; derived classes override it to change the wording.
            get
            {
                PendingConfirmation confirmation;
                confirmation = new PendingConfirmation { Title = "Unsaved Changes", Content = "You are navigating away from a screen that has unsaved changes." };
                return confirmation;
            }
        }

        protected virtual Confirmation ConfirmationItem
        {
            get
            {
                Confirmation confirmation;
                confirmation = new Confirmation { Title = "Unsaved Changes", Content = "You are closing a screen that has unsaved changes." };
                return confirmation;
            }
        }
    }
}
