/*
 * Lets the user order a patient's insurers into a priority sequence for a category, then saves
 * that sequence. Initialize merges sequence-category reference data with the patient's resource
 * items and fills AvailableSequence with active, named insurers. The attach and detach commands
 * move items between AvailableSequence and AttachedSequence and keep attached priorities numbered
 * from 1, with TempSequence as a scratch buffer. ExecuteDefaultCommand builds one
 * AddCategorySequence message per attached item and sends them as one batch. The first message
 * carries DeletePrevious. When the reply completes, the popup closes.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Input;

    using AutoMapper;

    using Telerik.Windows;
    using Telerik.Windows.Controls;

    using FluentValidation;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Common.Messages;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Events;
    using Brinotec.Modules.PatientInsurance.Messages;
    using Brinotec.Modules.PatientInsurance.Models;
    using Brinotec.Modules.PatientInsurance.Resources;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResourceSequenceEditViewModel : InsuranceViewModelBase
    {
        protected readonly ModelCrudManager<string> CrudManager;

        private List<ReferenceData> sequenceCategories;

        private List<ResourceSequenceItem> insurers;

        private ObservableCollection<ResourceSequenceItem> sequenceItemList;

        private ObservableCollection<ResourceSequenceItem> availableSequence;

        private ObservableCollection<ResourceSequenceItem> attachedSequence;

        /// <summary>
        /// Scratch collection used only while OnDetachSequence rebuilds the attached and available
        /// lists; it is emptied before each use.
        /// </summary>
        private ObservableCollection<ResourceSequenceItem> tempSequence;

        private ResourceSequenceItemViewModel resourceSequenceItemViewModel;

        private string sequenceGroupId;

        private SequenceCategory category;

        private string categoryId;

        private System.DateTime effectiveDateOfPriority;

        public ResourceSequenceEditViewModel()
        {
            // Validator is assigned before the last line of the constructor, because the
            // EffectiveDateOfPriority setter there runs Validate.
            this.Validator = new ResourceSequenceEditViewModelValidator();
            this.CrudManager = new ModelCrudManager<string>();
            this.SequenceCategories = new List<ReferenceData>();
            this.Insurers = new List<ResourceSequenceItem>();
            this.SequenceItemList = new ObservableCollection<ResourceSequenceItem>();
            // Both list commands are disabled when their parameter is null, as CanAttachSequence
            // and CanDetachSequence only reject null.
            this.AttachSequenceCommand = new DelegateCommand<ResourceSequenceItem>(this.OnAttachSequence, CanAttachSequence);
            this.DetachSequenceCommand = new DelegateCommand<ResourceSequenceItem>(this.OnDetachSequence, CanDetachSequence);
            this.SequenceSelectedCommand = new DelegateCommand<RadRoutedEventArgs>(this.OnSequenceSelected);
            this.AvailableSequence = new ObservableCollection<ResourceSequenceItem>(new List<ResourceSequenceItem>());
            this.AttachedSequence = new ObservableCollection<ResourceSequenceItem>(new List<ResourceSequenceItem>());
            this.TempSequence = new ObservableCollection<ResourceSequenceItem>(new List<ResourceSequenceItem>());
            this.EffectiveDateOfPriority = System.DateTime.Today;
        }

        public List<ReferenceData> SequenceCategories
        {
            get
            {
                return this.sequenceCategories;
            }

            set
            {
                this.sequenceCategories = value;
                this.RaisePropertyChanged(() => this.SequenceCategories);
            }
        }

        public List<ResourceSequenceItem> Insurers
        {
            get
            {
                return this.insurers;
            }

            set
            {
                this.insurers = value;
                this.RaisePropertyChanged(() => this.Insurers);
            }
        }

        public ObservableCollection<ResourceSequenceItem> SequenceItemList
        {
            get
            {
                return this.sequenceItemList;
            }

            set
            {
                this.sequenceItemList = value;
                RaisePropertyChanged(() => this.SequenceItemList);
            }
        }

        public ObservableCollection<ResourceSequenceItem> AvailableSequence
        {
            get
            {
                return this.availableSequence;
            }

            set
            {
                this.availableSequence = value;
                RaisePropertyChanged(() => this.AvailableSequence);
            }
        }

        public ObservableCollection<ResourceSequenceItem> AttachedSequence
        {
            get
            {
                return this.attachedSequence;
            }

            set
            {
                this.attachedSequence = value;
                RaisePropertyChanged(() => this.AttachedSequence);
            }
        }

        public ObservableCollection<ResourceSequenceItem> TempSequence
        {
            get
            {
                return this.tempSequence;
            }

            set
            {
                this.tempSequence = value;
                this.RaisePropertyChanged(() => this.TempSequence);
            }
        }
        /// <summary>
        /// Write-only: assigning a group copies its values onto this view model through
        /// AutoMapper's configured map.
        /// </summary>
        public ResourceSequenceGroup ResourceGroup
        {
            set
            {
                Mapper.Map(value, this);
            }
        }

        public ResourceSequenceItemViewModel ResourceSequenceItemViewModel
        {
            get
            {
                return this.resourceSequenceItemViewModel;
            }

            set
            {
                this.resourceSequenceItemViewModel = value;
                RaisePropertyChanged(() => this.ResourceSequenceItemViewModel);
            }
        }

        public string SequenceGroupId
        {
            get
            {
                return this.sequenceGroupId;
            }

            set
            {
                this.sequenceGroupId = value;
                RaisePropertyChanged(() => this.SequenceGroupId);
            }
        }

        public SequenceCategory Category
        {
            get
            {
                return this.category;
            }

            set
            {
                this.category = value;
                RaisePropertyChanged(() => this.Category);
                // Keeps CategoryId in step with the chosen category, so CategoryId is null when
                // Category is cleared. Its setter then validates.
                this.CategoryId = value != null ? value.Id : null;
            }
        }

        public string CategoryId
        {
            get
            {
                return this.categoryId;
            }

            set
            {
                this.categoryId = value;
                this.RaisePropertyChanged(() => this.CategoryId);
                // Every change of the category, including the default set by Initialize, re-runs
                // validation.
                this.Validate();
            }
        }

        public System.DateTime EffectiveDateOfPriority
        {
            get
            {
                return this.effectiveDateOfPriority;
            }

            set
            {
                this.effectiveDateOfPriority = value;
                this.RaisePropertyChanged(() => this.EffectiveDateOfPriority);
                this.Validate();
            }
        }

        public ICommand AddSequenceItemCommand { get; set; }

        public ICommand AttachSequenceCommand { get; set; }

        /// <summary>
        /// Appends an item to the end of the attached sequence, one past the highest priority so
        /// far, or at priority 1 when the list is empty. For example, attached priorities 1, 2 and
        /// 3 give the new item 4. An item already in the attached list is ignored and keeps its
        /// priority.
        /// </summary>
        private void OnAttachSequence(ResourceSequenceItem item)
        {
            if(!this.AttachedSequence.Contains(item))
            {
                item.Priority = this.AttachedSequence.Count > 0 ? this.AttachedSequence.Max(x => x.Priority) + 1 : 1;
                this.AttachedSequence.Add(item);
            }
        }

        public ICommand DetachSequenceCommand { get; set; }

        /// <summary>
        /// Removes an item from the attached sequence and closes the gap in priorities. For
        /// example, A1, B2, C3 with B detached becomes A1, C2. The detached item then goes back
        /// into the available list, which is re-sorted by Insurer.
        /// </summary>
        private void OnDetachSequence(ResourceSequenceItem item)
        {
            this.TempSequence.RemoveAll();
            this.AttachedSequence.Remove(item);
            // The surviving items are copied out and the attached list is emptied. That list is
            // then refilled from the copy after renumbering, so bound views see the new
            // priorities.
            this.TempSequence.AddRange(this.AttachedSequence);
            this.AttachedSequence.RemoveAll();
            int i = 1;
            foreach (ResourceSequenceItem s in this.TempSequence)
            {
                // Priorities are reassigned in list order, not by old priority value.
                s.Priority = i++;
            }
            this.AttachedSequence.AddRange(this.TempSequence);
            this.RaisePropertyChanged(() => this.AttachedSequence);

            this.AvailableSequence.Add(item);
            this.TempSequence.RemoveAll();
            
            // Available items are re-sorted by Insurer as strings with the default comparer, so
            // "10" sorts before "2".
            this.TempSequence.AddRange(this.AvailableSequence);
            this.AvailableSequence.RemoveAll();
            this.AvailableSequence.AddRange(this.TempSequence.OrderBy(x => x.Insurer));
        }

        public ICommand SequenceSelectedCommand { get; set; }

        private static bool CanAttachSequence(ResourceSequenceItem arg)
        {
            return arg != null;
        }

        private static bool CanDetachSequence(ResourceSequenceItem arg)
        {
            return arg != null;
        }

        /// <summary>
        /// Loads the data for the editor. Busy stays set until the combined stream of sequence
        /// categories and the patient's resource items completes.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            IsBusy = true;
            bool complete = false;
            var temp = new List<ResourceSequenceItem>();

            // Requests the patient's resource items from the "AlternateResourceDetail" query, with
            // "Search" and the patient id as arguments.
            var item = this.DataQueryService.GetDataItems<ResourceSequenceItem>("AlternateResourceDetail", new string[] { "Search", this.PatientId });
            
            // Each combined emission takes the latest category list and appends the latest
            // resource item to temp. Temp therefore holds one entry per emission, not per distinct
            // item.
            Observable.CombineLatest<object>(Ref.SequenceCategory, item)
                .Subscribe(xlist =>
                {
                    this.SequenceCategories = xlist[0] as List<ReferenceData>;
                    temp.Add(xlist[1] as ResourceSequenceItem);
                },
                () => 
                {
                    this.Insurers = temp;
                    // Only active items with a non-empty Insurer are offered for attaching.
                    // Insurers still keeps the full list.
                    this.AvailableSequence.AddRange(this.Insurers.Where(x => x.Active && !string.IsNullOrEmpty(x.Insurer)));
                    // Sets the default category, which also triggers validation through the
                    // CategoryId setter.
                    this.CategoryId = "M";
                    IsBusy = false;
                    // The local flag lets PostInitialize run only on a second pass through this
                    // completion handler.
                    if (!complete)
                    {
                        complete = true;
                    }
                    else
                    {
                        PostInitialize();
                    }
                    // Dirty tracking starts only after the lists and default category have been
                    // set.
                    this.BeginDirtyTracking();

                });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // An invalid form sends nothing and leaves IsBusy unchanged.
            if (!this.Validate())
            {
                return;
            }

            IsBusy = true;

            var messageList = new List<IMessage>();
            // The open patient tile, if any, supplies the MBI number used for some policy numbers
            // below. Otherwise banner is null and item values are used.
            PatientBanner banner = this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(PatientId) ? this.PatientWorkspaceService.OpenPatientTiles[PatientId] : null;
            if (this.AttachedSequence != null)
            {
                // Marks only the first message of the batch with DeletePrevious, so the earlier
                // sequence is replaced once rather than once per item.
                bool isFirstCategory = true;
                foreach (ResourceSequenceItem item in this.AttachedSequence)
                {
                    var sequenceMessage = new AddCategorySequence 
                    { 
                        DateTimeOfEntry = System.DateTime.Now, 
                        PatientId = PatientId,
                    };

                    // When the item has a plan and its coverage is "D", the plan ID identifies the
                    // insurer. Otherwise Insurer is sent, wrapped when InsurerName contains "[G]":
                    // Insurer "17" becomes "AUPNPAT(17,0)".
                    if (item.Plan != null && item.Coverage == "D")
                    {
                        sequenceMessage.InsurerId = item.Plan.ID.ToString();
                    }
                    else
                    {
                        sequenceMessage.InsurerId = (item.InsurerName.Contains("[G]")) ? "AUPNPAT("+ item.Insurer + ",0)" : item.Insurer;
                    }
                    sequenceMessage.CategoryId = this.CategoryId;
                    sequenceMessage.Priority = item.Priority;
                    sequenceMessage.EffectiveDateOfPriority = this.EffectiveDateOfPriority;
                    sequenceMessage.CovergaeType = item.Coverage;
                    sequenceMessage.EligStartDate = item.EligBeginDate;
                    sequenceMessage.EligEndDate = item.EligEndDate;
                    // For Insurer "2" with coverage other than "D", a non-empty MBI number from
                    // the open patient tile replaces the item's policy number.
                    if (item.Insurer == "2" && item.Coverage != "D" && banner != null && !string.IsNullOrEmpty(banner.MbiNumber))
                    {
                        sequenceMessage.PolicyNumber = banner.MbiNumber;
                    }
                    else
                    {
                        sequenceMessage.PolicyNumber = item.PolicyNumber;
                    }
                    sequenceMessage.PlanId = item.Plan != null ? item.Plan.ID.ToString() : null;
                    // An empty policy holder is sent as null rather than as an empty string.
                    if (!string.IsNullOrEmpty(item.PolicyHolder))
                    {
                        sequenceMessage.PolicyHolder = item.PolicyHolder;
                    }
                    else
                    {
                        sequenceMessage.PolicyHolder = null;
                    }
                    sequenceMessage.RecordPtr = item.RecordPtr;
                    sequenceMessage.DeletePrevious = isFirstCategory;
                    isFirstCategory = false;
                    messageList.Add(sequenceMessage);
                }
            }

            // Only the first response decides success. On Complete, the workspace is reset and the
            // change event is published only when an entity id came back. Any other response shows
            // the error text looked up by its response code.
            this.MessageService.Execute(messageList.ToArray())
                .Subscribe(res =>
                {
                    if (res[0].ResponseType == ResponseType.Complete)
                    {
                        this.KeepAlive = false;
                        this.PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                        if(!string.IsNullOrEmpty(res[0].EntityId))
                        {
                            this.EventAggregator.Publish(new PatientInsuranceCategorySequenceChangedEvent { PatientId = PatientId });
                        }
                    }
                    else
                    {
                        this.WorkspaceService.ShowError(ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                    }

                    // Signals completion of the default command once for each response received,
                    // on success or failure.
                    this.DefaultCommandCompletedObserver.OnCompleted();
                    
                }, () =>
                {
                    // When the message stream completes, busy is cleared and the popup is closed
                    // on the UI dispatcher, whatever the response was.
                    this.IsBusy = false;
                    Deployment.Current.Dispatcher.BeginInvoke(() => this.PopupUseCaseService.CloseChildUseCase(this));
                });
        }

        protected override void AddSiteValidationRules()
        {
        }
       
        /// <summary>
        /// Also serves as the caption of error messages shown after a failed save.
        /// </summary>
        public override string ToString()
        {
            return "Resource Sequence";
        }

        internal void PostInitialize()
        {
            // Clears busy and moves focus to the default control rather than the secondary one.
            IsBusy = false;
            this.SetDefaultFocus = true;
            this.SetSecondaryFocus = false;
        }

        /// <summary>
        /// A priority picked in the attached list puts that list in priority order.
        /// </summary>
        private void OnSequenceSelected(RadRoutedEventArgs args)
        {
            // The sorted copy is materialised before the list is cleared, because OrderBy is lazy
            // over the same collection. The sort is stable, so items with equal priority keep
            // their current order.
            var ordered = this.AttachedSequence.OrderBy(x => x.Priority).ToList();
            this.AttachedSequence.RemoveAll();
            this.AttachedSequence.AddRange(ordered);
        }
    }
}
