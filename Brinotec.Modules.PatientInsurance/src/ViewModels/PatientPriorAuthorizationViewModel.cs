/*
 * Shows one patient's prior authorizations in a paged grid with preset Type and Status filters and
 * three sort choices, and opens the authorization use case from the grid's commands. Initialize
 * subscribes to authorization change events that pass the patient predicate, and each such event
 * runs DataLoadCommand with RefreshCache set. ExecuteLoadCommand builds DataSource on the UI
 * dispatcher the first time it runs, and on later runs refreshes the existing view unless it is
 * busy. All four commands open the same "AddPreAuthView" use case and differ only in the query
 * parameters they pass.
 */
namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure;
    using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
    using Brinotec.Client.Infrastructure.Events;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Modules.PatientInsurance.Models;

    /// <summary>
    /// NonShared creation gives each import its own instance, so each view gets its own DataSource
    /// and event subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientPriorAuthorizationViewModel : PatientScopedViewModel
    {
        /// <summary>
        /// Stays null until the first load, and ExecuteLoadCommand takes null as the signal to
        /// build the view.
        /// </summary>
        private DataGridCollectionView<PriorAuthorization> dataSource;

        public PatientPriorAuthorizationViewModel()
        {
            this.AddVisitCommand = new DelegateCommand<object>(this.OnAddVisit);
            this.AddContactCommand = new DelegateCommand<object>(this.OnAddContact);
            this.AddPreAuthCommand = new DelegateCommand<object>(this.OnAddPreAuth);
            this.UpdateStatusCommand = new DelegateCommand<object>(this.OnUpdateStatus);
        }

        /// <summary>
        /// The change notification lets the grid pick up the view that is assigned later from the
        /// dispatcher callback.
        /// </summary>
        public DataGridCollectionView<PriorAuthorization> DataSource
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

        /// <summary>
        /// Each read enumerates the iterator again, so every caller gets a new collection of new
        /// sort expression objects.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                return new ObservableCollection<ISortExpression>(this.sortExpressions);
            }
        }

        /// <summary>
        /// As with SortExpressions, each read builds new filter objects, so filter state is not
        /// shared between reads.
        /// </summary>
        public ObservableCollection<FilterExpression<PriorAuthorization>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<PriorAuthorization>>(this.filterExpressions);
            }
        }

        /// <summary>
        /// Yields two groups, Type and Status, each with a null predicate and
        /// FilterMode.StartingFrom, and each starting with an "All" child whose predicate is also
        /// null, followed by one child per type or status Id.
        /// </summary>
        private IEnumerable<FilterExpression<PriorAuthorization>> filterExpressions
        {
            get
            {
                yield return
                    new FilterExpression<PriorAuthorization>("Type", null, FilterMode.StartingFrom)
                        .Add(new FilterExpression<PriorAuthorization>("All", null))
                        .Add(new FilterExpression<PriorAuthorization>("Inpatient", x => x.AuthorizationType.Id == "IP"))
                        .Add(new FilterExpression<PriorAuthorization>("Outpatient", x => x.AuthorizationType.Id == "OP"));

                yield return
                    new FilterExpression<PriorAuthorization>("Status", null, FilterMode.StartingFrom)
                        .Add(new FilterExpression<PriorAuthorization>("All", null))
                        .Add(new FilterExpression<PriorAuthorization>("Approved", x => x.AuthorizationStatus.Id == "A"))
                        .Add(
                            new FilterExpression<PriorAuthorization>(
                                "Authorization Not Needed", 
                                x => x.AuthorizationStatus.Id == "NN"))
                        .Add(new FilterExpression<PriorAuthorization>("Denied", x => x.AuthorizationStatus.Id == "D"))
                        .Add(
                            new FilterExpression<PriorAuthorization>(
                                "Entered In Error", 
                                x => x.AuthorizationStatus.Id == "E"))
                        .Add(
                            new FilterExpression<PriorAuthorization>(
                                "Follow Up Needed", 
                                x => x.AuthorizationStatus.Id == "F"))
                        .Add(new FilterExpression<PriorAuthorization>("Pending", x => x.AuthorizationStatus.Id == "P"))
                        .Add(new FilterExpression<PriorAuthorization>("Refused", x => x.AuthorizationStatus.Id == "RE"))
                        .Add(
                            new FilterExpression<PriorAuthorization>(
                                "Re-Submitted", 
                                x => x.AuthorizationStatus.Id == "R"));
            }
        }

        /// <summary>
        /// Encounter Date, descending, is yielded first, so DefaultSortExpression picks it.
        /// </summary>
        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<PriorAuthorization, DateTime>(
                    "Encounter Date", 
                    x => x.EncounterDate, 
                    ListSortDirection.Descending);

                yield return new SortExpression<PriorAuthorization, string>(
                    "Status", 
                    x => x.AuthorizationStatus.Name, 
                    ListSortDirection.Ascending);

                yield return new SortExpression<PriorAuthorization, string>(
                    "Type", 
                    x => x.AuthorizationType.Name, 
                    ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Reads SortExpressions and takes the first item, so each call returns a fresh Encounter
        /// Date descending expression.
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            get
            {
                return this.SortExpressions.First();
            }
        }

        public ICommand AddVisitCommand { get; set; }

        public ICommand AddContactCommand { get; set; }

        public ICommand AddPreAuthCommand { get; set; }

        public ICommand UpdateStatusCommand { get; set; }

        /// <summary>
        /// Only PatientId is passed, with no authorization id or action, and the command parameter
        /// is ignored.
        /// </summary>
        private void OnAddPreAuth(object obj)
        {
            var q = new UriQuery();

            q.Add("PatientId", this.PatientId);
            this.WorkspaceService.OpenApplicationUseCase("AddPreAuthView", q,null);
        }

        /// <summary>
        /// Returns without action unless the parameter is a PriorAuthorization, for example when no
        /// row is selected. PatientId is taken from the authorization itself and not from this view
        /// model.
        /// </summary>
        private void OnAddContact(object obj)
        {
            if (obj == null || !(obj is PriorAuthorization))
                return;

            PriorAuthorization auth = obj as PriorAuthorization;
            var q = new UriQuery();
            q.Add("PriorAuthorizationId", auth.ID);
            q.Add("PriorAuthorizationAction", "Contact");
            q.Add("PatientId", auth.PatientId);
            this.WorkspaceService.OpenApplicationUseCase("AddPreAuthView", q, null);
        }

        /// <summary>
        /// Same as OnAddContact except that PriorAuthorizationAction is "Visit".
        /// </summary>
        private void OnAddVisit(object obj)
        {
            if (obj == null || !(obj is PriorAuthorization))
                return;

            PriorAuthorization auth = obj as PriorAuthorization;
            var q = new UriQuery();
            q.Add("PriorAuthorizationId", auth.ID);
            q.Add("PriorAuthorizationAction", "Visit");
            q.Add("PatientId", auth.PatientId);
            this.WorkspaceService.OpenApplicationUseCase("AddPreAuthView", q, null);
        }

        /// <summary>
        /// Passes the authorization and patient ids with no PriorAuthorizationAction, unlike the
        /// contact and visit commands.
        /// </summary>
        private void OnUpdateStatus(object obj)
        {
            if (obj == null || !(obj is PriorAuthorization))
                return;

            PriorAuthorization auth = obj as PriorAuthorization;
            var q = new UriQuery();
            q.Add("PriorAuthorizationId", auth.ID);
            q.Add("PatientId", auth.PatientId);
            this.WorkspaceService.OpenApplicationUseCase("AddPreAuthView", q, null);
        }

        public override string ToString()
        {
            return "Prior Authorizations";
        }

        /// <summary>
        /// Subscribes after base initialization. Passing false for keepSubscriberReferenceAlive
        /// makes Prism hold only a weak reference, so the subscription does not keep this view
        /// model alive. PatientEventPredicate lets through only this patient's events.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            this.EventAggregator.Subscribe<PatientPriorAuthorizationChangedEvent>(
                this.OnPatientPriorAuthorizationChangedEvent, 
                ThreadOption.UIThread, 
                false, 
                this.PatientEventPredicate);
        }

        /// <summary>
        /// Goes through DataLoadCommand rather than calling ExecuteLoadCommand directly, so the
        /// base class load handling runs with RefreshCache set to true.
        /// </summary>
        public void OnPatientPriorAuthorizationChangedEvent(PatientPriorAuthorizationChangedEvent obj)
        {
            this.DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (this.DataSource == null)
            {
                // BeginInvoke queues the creation and returns at once, so DataSource is still null
                // until the queued delegate runs on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(
                    () =>
                        {
                            // Pages 20 rows at a time, limits rows to this patient's id and starts
                            // with the default sort.
                            this.DataSource =
                                new DataGridCollectionView<PriorAuthorization>(
                                    "PriorAuthorization", 
                                    this.AppContext.CurrentDivision.ID, 
                                    this.PatientId, 
                                    20, 
                                    x => x.PatientId == this.PatientId, 
                                    this.DefaultSortExpression);

                            // OnCompleted is called only on this creation path, after DataSource
                            // is assigned. The refresh path below never calls it.
                            if (loadParams.OnCompleted != null)
                            {
                                loadParams.OnCompleted();
                            }
                        });
                return;
            }

            // While a load is in progress the refresh is skipped rather than queued, so a change
            // event that arrives during a load does not trigger a second refresh.
            if (!this.DataSource.IsBusy)
            {
                this.DataSource.Refresh();
            }
        }
    }
}
