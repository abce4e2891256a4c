/*
 * Shows and maintains a patient's list of insurance category priority sequences, with fixed
 * filters by coverage category. ExecuteLoadCommand queries the sequences for the current PatientId
 * and pushes the results into DataSource. OnAddSequence opens the edit use case, and
 * OnDeleteSequence asks for confirmation before sending a remove message. A successful delete
 * publishes PatientInsuranceCategorySequenceChangedEvent. Initialize subscribes this view model to
 * that event, and the handler re-runs the load with the cache refreshed, so the list reloads after
 * its own deletes and after any other publisher of that event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FluentDateTime;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Events;
using Brinotec.Modules.PatientInsurance.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using System.Windows.Controls;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// Patient Coverage - Sequencing
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CategoryPriortizingSequenceViewModel : PatientScopedViewModel
    {
        /// <summary>
        /// Backing store for DataSource; assigning through the property raises change notification
        /// for the bound view.
        /// </summary>
        private FilteredObservableCollectionLocal<CategoryPrioritizingSequence> dataSource;

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }
                
        public CategoryPriortizingSequenceViewModel()
        {
            // Raised only by OnDeleteSequence, and the bound view answers the Confirm Delete
            // prompt through it.
            this.ConfirmationRequest = new InteractionRequest<Confirmation>();
            this.AddSequenceCommand = new DelegateCommand(this.OnAddSequence);
            // Created empty here so ExecuteLoadCommand can read Count before the first load has
            // run.
            this.DataSource = new FilteredObservableCollectionLocal<CategoryPrioritizingSequence>();
            this.CategoryPrioritizingSequence = new List<CategoryPrioritizingSequence>();
            this.DeleteSequenceCommand = new DelegateCommand<object>(this.OnDeleteSequence);
        }

        #region Handlers

        public void OnPatientInsuranceCategorySequenceChangedEvent(PatientInsuranceCategorySequenceChangedEvent obj)
        {
            // RefreshCache is true so the reload after a change asks for current data instead of
            // reusing cached results.
            this.DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }

        #endregion

        public FilteredObservableCollectionLocal<CategoryPrioritizingSequence> DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
                this.RaisePropertyChanged(() => this.DataSource);
            }
        }

        public ObservableCollection<FilterExpression<CategoryPrioritizingSequence>> FilterExpressions
        {
            get
            {
                // Builds a new collection on every read, so each caller gets fresh
                // FilterExpression instances from the iterator below.
                return new ObservableCollection<FilterExpression<CategoryPrioritizingSequence>>(filterExpressions);
            }
        }

        /// <summary>
        /// Yields a single read-only "Category" root, with the seven category filters nested
        /// through chained Add calls. Each filter matches on the item's one-letter Category.Code;
        /// for example PHARMACY matches "R" and MENTAL HEALTH matches "P".
        /// </summary>
        static IEnumerable<FilterExpression<CategoryPrioritizingSequence>> filterExpressions
        {
            get
            {
                yield return new FilterExpression<CategoryPrioritizingSequence>("Category", FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("MEDICAL", x => (x.Category.Code == "M"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("DENTAL", x => (x.Category.Code == "D"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("OPTOMETRY", x => (x.Category.Code == "O"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("PHARMACY", x => (x.Category.Code == "R"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("MENTAL HEALTH", x => (x.Category.Code == "P"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("AUTO ACCIDENT/TORT", x => (x.Category.Code == "A"), FilterMode.ReadOnly).Add(new FilterExpression<CategoryPrioritizingSequence>("WORKMAN'S COMP", x => (x.Category.Code == "W"), FilterMode.ReadOnly))))))));
            }
        }

        #region AddSequenceCommand

        /// <summary>
        /// Gets the AddSequenceCommand
        /// </summary>
        public ICommand AddSequenceCommand { get; set; }

        /// <summary>
        /// On Add sequence
        /// </summary>
        protected void OnAddSequence()
        {
            // Opens the sequence edit use case for the current patient, and the list is not
            // reloaded here.
            this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "ResourceSequenceEditView");
        }
        #endregion
        
        #region DeleteSequenceCommand

        /// <summary>
        /// Holds the batch sent to MessageService for a delete, and it is replaced with a new list
        /// on each confirmed delete.
        /// </summary>
        private List<IMessage> Messages { get; set; }

        /// <summary>
        /// Gets the DeleteSequenceCommand
        /// </summary>
        public ICommand DeleteSequenceCommand { get; set; }

        /// <summary>
        /// On Delete sequence
        /// </summary>
        public void OnDeleteSequence(object sequence)
        {
            // Ignores any command parameter that is not a CategoryPrioritizingSequence, including
            // null.
            if (sequence == null || !(sequence is CategoryPrioritizingSequence))
            {
                return;
            }
            CategoryPrioritizingSequence sqn = (CategoryPrioritizingSequence)sequence;
            // Nothing is sent unless the user confirms, and the callback captures sqn for use
            // after the prompt closes.
            this.ConfirmationRequest.Raise(
                new Confirmation { Title = "Confirm Delete", Content = "Are you sure you want to delete this sequence?" },
                conf =>
                {
                    if (conf.Confirmed)
                    {
                        this.Messages = new List<IMessage>();
                        // The remove request identifies the sequence by patient, effective date of
                        // priority and category code.
                        var removeMessage = new RemoveCategorySequence()
                        {
                            PatientId = sqn.PatientId,
                            EffectiveDateOfPriority = sqn.EffectiveDateOfPriority,
                            CategoryId = sqn.Category.Code
                        };
                        this.Messages.Add(removeMessage);
                        // Stays true until the response, error or completion handler clears it.
                        this.IsBusy = true;
                        this.MessageService.Execute(this.Messages.ToArray()).Subscribe(res =>
                        {
                            this.IsBusy = false;
                                 
                            // Only the first response is read, because exactly one message was
                            // sent.
                            var msg = res[0];
                            // On success the changed event is published first, which triggers this
                            // view model's own reload through the subscription made in Initialize.
                            if (msg.ResponseType == ResponseType.Success)
                            {
                                //// Publish sequence changed event
                                this.EventAggregator.Publish(new PatientInsuranceCategorySequenceChangedEvent());

                                // The close is queued on the UI dispatcher rather than run
                                // directly inside the subscription callback.
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    this.PopupUseCaseService.CloseChildUseCase(this);
                                });

                                return;
                            }

                            // Any non-success response closes the child use case the same way,
                            // with no event published and no message shown.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                this.PopupUseCaseService.CloseChildUseCase(this);
                            });

                            return;
                        },
                       ex =>
                       {
                           // An error clears the busy flag without closing the use case.
                           this.IsBusy = false;
                       },
                       () =>
                       {
                           // Completion also clears the busy flag, so it ends false whichever way
                           // the call finishes.
                           this.IsBusy = false;
                       }
                       );
                    }
                });
        }
        #endregion
        
        public override string ToString()
        {
            // Supplies the display name "Sequencing" wherever this view model is shown as text.
            return "Sequencing";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Subscribes after base initialization, so changed events start causing reloads only
            // once Initialize has run.
            this.EventAggregator.Subscribe<PatientInsuranceCategorySequenceChangedEvent>(this.OnPatientInsuranceCategorySequenceChangedEvent);
        }

        /// <summary>
        /// Executes the DataSourceLoad operation.
        /// </summary>
        /// <param name="loadParams"></param>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // No query runs without a patient, and IsBusy is left unchanged in that case.
            if (!string.IsNullOrEmpty(this.PatientId))
            {
                // A single-row list is emptied before querying, while longer lists keep showing
                // their rows until the first batch arrives.
                if (this.DataSource.Count == 1)
                {
                    this.DataSource.Reset(Enumerable.Empty<CategoryPrioritizingSequence>());
                }

                // Results come through the Buffered(500) extension, and Take(10) stops after ten
                // emissions; each emitted batch is handed to Reset on DataSource.
                this.DataQueryService.GetDataItems<CategoryPrioritizingSequence>("CategoryPrioritizingSequence", "Search", this.PatientId).Buffered(500)
                    .Take(10)
                    .Subscribe(pat =>
                    {
                        this.DataSource.Reset(pat);
                    }, () =>
                    {
                        // On completion the current filters are reapplied to the loaded rows and
                        // the busy flag is cleared.
                        this.DataSource.DoFilterData();
                        this.IsBusy = false;
                    });
            }
        }

        protected List<CategoryPrioritizingSequence> CategoryPrioritizingSequence
        {
            get;
            set;
        }
    }
}
