/*
 * Edits an existing waiting-list entry in a popup. Initialize takes the ClinicWaitingList from
 * args[0] and copies its priority, reason and provider ids into editable properties. It loads the
 * clinic's provider list through ParameterService, either from the returned value or through the
 * SetClinicParameters callback, and combines the reason and priority reference streams. The
 * default command builds an UpdateWaitingListItem from the entry plus the edited ids, sends it,
 * publishes WaitingListItemAddedEvent on success or shows an error, and closes the popup in both
 * cases. IsBusy is set on entry and cleared by the parameter callback or by completion of the
 * reference streams.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;

    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Scheduling.Events;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;
    using Brinotec.Modules.Scheduling.Resources;

    using Telerik.Windows.Controls;

    /// <summary>
    ///     View model for <see cref="EditWaitingListItemView" />
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class EditWaitingListItemViewModel : ScheduleEditViewModelBase
    {
        private List<ReferenceData> priorityList;

        private List<ReferenceData> reasonList;

        private ClinicWaitingList clinicWaitingListItem;

        private List<ClinicProvider> providerList;

        private string priorityId;

        private string reasonAddedToListId;

        private string providerId;

        /// <summary>
        /// Holds the batch built by the last default command; only that method assigns it.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        public override void Initialize(params object[] args)
        {
            IsBusy = true;
            // Focus is held off while loading and turned back on in the completion handler below.
            this.SetDefaultFocus = false;
            // When args[0] is not a ClinicWaitingList, the check below returns with IsBusy still
            // true and no lookup lists loaded.
            ClinicWaitingListItem = args[0] as ClinicWaitingList;

            if (this.ClinicWaitingListItem == null)
            {
                return;
            }

            // Each id stays null when the entry has no matching reference, so the edit starts with
            // nothing selected for that field.
            if (this.ClinicWaitingListItem.Priority != null)
            {
                PriorityId = this.ClinicWaitingListItem.Priority.Id;
            }

            if (this.ClinicWaitingListItem.ReasonAddedToList != null)
            {
                ReasonAddedToListId = this.ClinicWaitingListItem.ReasonAddedToList.Id;
            }

            if (this.ClinicWaitingListItem.Provider != null)
            {
                ProviderId = this.ClinicWaitingListItem.Provider.Id;
            }

            // SetClinicParameters is both passed as the callback and applied to a non-null return
            // value. It only assigns ProviderList and clears IsBusy, so running it twice with the
            // same parameters gives the same state.
            SchedulingResourceParameters par = ParameterService.GetParameters(this.ClinicWaitingListItem.Clinic.ID, this.SetClinicParameters);


            if (par != null)
            {
                SetClinicParameters(par);
            }

            Observable.CombineLatest(new IObservable<object>[] { Ref.WaitingListReason, Ref.WaitingListPriority })
                .Subscribe(xlist =>
                {
                    var reasons = xlist[0] as List<ReferenceData>;
                    if (reasons != null)
                    {
                        // Only reasons whose Code is "A" are offered. For example, of reasons
                        // coded A, B and A, two are kept.
                        this.ReasonList = reasons.Where(data => data.Code == "A").ToList();
                    }
                    // The PriorityList setter sorts with OrderBy, so a null here would throw
                    // ArgumentNullException.
                    this.PriorityList = xlist[1] as List<ReferenceData>;
                },
                    () =>
                    {
                        // Runs only after both reference streams complete. Dirty tracking starts
                        // after the ids and lists above are set.
                        this.BeginDirtyTracking();
                        IsBusy = false;
                        this.SetDefaultFocus = true;
                    });
        }

        /// <summary>
        /// A null parameter set is ignored. A non-null one clears IsBusy even if the reference
        /// lists have not arrived yet.
        /// </summary>
        private void SetClinicParameters(SchedulingResourceParameters p)
        {
            if (p != null)
            {
                // Assumes ClinicParameters is non-null whenever p is.
                this.ProviderList = p.ClinicParameters.Providers;

                if (this.IsBusy)
                {
                    IsBusy = false;
                }
            }
        }

        public List<ReferenceData> PriorityList
        {
            get
            {
                return this.priorityList;
            }

            set
            {
                // Sorts by Id as strings with the default comparer, so ids "1", "10" and "2" come
                // out in that order, not numerically.
                this.priorityList = value.OrderBy(x => x.Id).ToList();
                this.RaisePropertyChanged(() => PriorityList);
            }
        }

        public List<ReferenceData> ReasonList
        {
            get
            {
                return this.reasonList;
            }

            set
            {
                this.reasonList = value;
                this.RaisePropertyChanged(() => this.ReasonList);
            }
        }

        public ClinicWaitingList ClinicWaitingListItem
        {
            get
            {
                return this.clinicWaitingListItem;
            }

            set
            {
                this.clinicWaitingListItem = value;
                this.RaisePropertyChanged(() => this.ClinicWaitingListItem);
            }
        }

        public List<ClinicProvider> ProviderList
        {
            get
            {
                return this.providerList;
            }

            set
            {
                this.providerList = value;
                this.RaisePropertyChanged(() => this.ProviderList);
            }
        }

        public string PriorityId
        {
            get
            {
                return this.priorityId;
            }

            set
            {
                this.priorityId = value;
                this.RaisePropertyChanged(() => this.PriorityId);
            }
        }

        public string ReasonAddedToListId
        {
            get
            {
                return this.reasonAddedToListId;
            }

            set
            {
                this.reasonAddedToListId = value;
                this.RaisePropertyChanged(() => this.ReasonAddedToListId);
            }
        }

        public string ProviderId
        {
            get
            {
                return this.providerId;
            }

            set
            {
                this.providerId = value;
                this.RaisePropertyChanged(() => this.ProviderId);
            }
        }

        protected override void ExecuteCancelCommand()
        {
            // Closes the popup without sending an update.
            this.PopupUseCaseService.CloseChildUseCase(this);
        }

        /// <summary>
        /// No validation runs first. Comments and RecallDate come straight from the loaded entry,
        /// while the three ids come from the edited properties.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            IsBusy = true;
            var updateWaitingListItem = new UpdateWaitingListItem
            {
                ClinicId = this.ClinicWaitingListItem.Clinic.ID,
                Comments = this.ClinicWaitingListItem.Comments,
                PatientId = this.ClinicWaitingListItem.Patient.ID,
                PriorityId = this.PriorityId,
                ProviderId = this.ProviderId,
                ReasonAddedToListId = this.ReasonAddedToListId,
                WaitingListIemId = this.ClinicWaitingListItem.ID,
                RecallDate = this.ClinicWaitingListItem.RecallDate
            };

            this.Messages = new List<IMessage>
                            {
                                updateWaitingListItem
                            };

            MessageService.Execute(this.Messages.ToArray()).Subscribe(
                res =>
                {
                    IsBusy = false;
                    // Only the first response is checked. Success publishes the event with the
                    // entry's clinic id.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        this.EventAggregator.Publish(
                            new WaitingListItemAddedEvent { ClinicId = this.ClinicWaitingListItem.Clinic.ID });
                    }
                    else
                    {
                        this.WorkspaceService.ShowError(
                            this.ToString(), SchedulingErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Closing is queued on the UI dispatcher and happens after both success and
                    // failure.
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.PopupUseCaseService.CloseChildUseCase(this));
                    this.DefaultCommandCompletedObserver.OnCompleted();
                },
                () =>
                    {
                        // Completion clears IsBusy again; the response handler has already cleared
                        // it.
                        IsBusy = false;
                    });
        }

    }
}
