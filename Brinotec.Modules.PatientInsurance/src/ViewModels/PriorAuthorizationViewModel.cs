/*
 * Lists the prior authorizations for the current division, narrowed to the patient in context when
 * there is one, through a paged grid collection view. Loading always goes through DataLoadCommand,
 * which LoadStrategy hands to the base class. The first run builds DataSource on the dispatcher,
 * and later runs refresh it. Initialize subscribes to the prior-authorization-changed event so
 * that each such event runs the load again. The add and update commands both open the
 * "AddPreAuthView" use case, and update also passes the chosen record's ID.
 */
#region Namespace Imports
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Commands;

using AutoMapper;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

using Brinotec.Common;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Models;
#endregion

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    public class PriorAuthorizationViewModel : DataAwareViewModel
    {
        #region Private Fields

        /// <summary>
        /// Stays null until the first load, and ExecuteLoadCommand relies on that null to decide
        /// between building the view and refreshing it.
        /// </summary>
        private DataGridCollectionView<PriorAuthorization> dataSource;

        #endregion

        #region Constructor
        public PriorAuthorizationViewModel()
        {
            AddPreAuthCommand = new DelegateCommand<object>(OnAddPreAuth);
            UpdateStatusCommand = new DelegateCommand<object>(OnUpdateStatus);
            DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);

            // Pairs the load command with the InitializeWhenActivated option, so the base class
            // knows which command loads the data.
            LoadStrategy = new DataLoadStrategy
            {
                InitializeOption = DataInitializeOptions.InitializeWhenActivated,
                DataLoadCommand = DataLoadCommand
            };
        }

        #endregion

        #region Public Properties

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        public ICommand AddPreAuthCommand { get; set; }

        public ICommand UpdateStatusCommand { get; set; }

        private void OnAddPreAuth(object obj)
        {
            WorkspaceService.OpenApplicationUseCase("AddPreAuthView", null, null);
        }

        private void OnUpdateStatus(object obj)
        {
            // Null, or any object that is not a PriorAuthorization, returns early and opens
            // nothing.
            if (obj == null || (!(obj is PriorAuthorization))) { return; }

            var priorAuth = obj as PriorAuthorization;

            // The ID under "PriorAuthorizationId" is the only difference from the add command,
            // which opens the same view with no query.
            UriQuery DataItemId = new UriQuery { { "PriorAuthorizationId", priorAuth.ID } };

            WorkspaceService.OpenApplicationUseCase("AddPreAuthView", DataItemId, null);
        }

        private void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // OnCompleted is called only on this creation path, after the view is built; the
            // refresh path never calls it.
            if (DataSource == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // With no patient in context, null is passed in place of a patient ID.
                    String patientId = AppContext.IsPatientInContext ? AppContext.PatientId : null;

                    // The view is built with the entity name, the division ID, the patient ID and
                    // DefaultSortExpression, so a new grid starts sorted by Encounter Date,
                    // descending.
                    DataSource = new DataGridCollectionView<PriorAuthorization>("PriorAuthorization", AppContext.CurrentDivision.ID, patientId, 20, null, DefaultSortExpression);

                    if (loadParams.OnCompleted != null) { loadParams.OnCompleted(); }
                });
            }
            else if (!DataSource.IsBusy)
            {
                DataSource.Refresh();
            }
        }

        public DataGridCollectionView<PriorAuthorization> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                // Raising the change lets bound controls switch to the newly built view.
                RaisePropertyChanged(() => DataSource);
            }
        }

        public ObservableCollection<ISortExpression> SortExpressions
        {
            // Each read runs the iterator again, so callers get a new collection with new
            // expression objects every time.
            get { return new ObservableCollection<ISortExpression>(sortExpressions); }
        }

        public ObservableCollection<IFilterExpression> FilterExpressions
        {
            get { return new ObservableCollection<IFilterExpression>(filterExpressions); }
        }

        IEnumerable<IFilterExpression> filterExpressions
        {
            get
            {
                // Each top-level expression is a group, and its "All" entry has no predicate. In
                // the Type group, IP matches INPATIENT and OP matches OUTPATIENT on
                // AuthorizationType.Id.
                yield return new FilterExpression<PriorAuthorization>("Type")
                                    .Add(new FilterExpression<PriorAuthorization>("All"))
                                    .Add(new FilterExpression<PriorAuthorization>("INPATIENT", x=>x.AuthorizationType.Id == "IP"))
                                    .Add(new FilterExpression<PriorAuthorization>("OUTPATIENT", x => x.AuthorizationType.Id == "OP"));

                // Each status label matches exactly one AuthorizationStatus.Id code, for example
                // "Denied" matches "D" and "Refused" matches "RE".
                yield return new FilterExpression<PriorAuthorization>("Status")
                                    .Add(new FilterExpression<PriorAuthorization>("All"))
                                    .Add(new FilterExpression<PriorAuthorization>("Approved", x => x.AuthorizationStatus.Id == "A"))
                                    .Add(new FilterExpression<PriorAuthorization>("Authorization Not Needed", x => x.AuthorizationStatus.Id == "NN"))
                                    .Add(new FilterExpression<PriorAuthorization>("Denied", x => x.AuthorizationStatus.Id == "D"))
                                    .Add(new FilterExpression<PriorAuthorization>("Entered In Error", x => x.AuthorizationStatus.Id == "E"))
                                    .Add(new FilterExpression<PriorAuthorization>("Follow Up Needed", x => x.AuthorizationStatus.Id == "F"))
                                    .Add(new FilterExpression<PriorAuthorization>("Pending", x => x.AuthorizationStatus.Id == "P"))
                                    .Add(new FilterExpression<PriorAuthorization>("Refused", x => x.AuthorizationStatus.Id == "RE"))
                                    .Add(new FilterExpression<PriorAuthorization>("Re-Submitted", x => x.AuthorizationStatus.Id == "R"));
            }
        }

        IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                // Yield order matters, because the first expression yielded becomes
                // DefaultSortExpression.
                yield return new SortExpression<PriorAuthorization, DateTime>("Encounter Date", x => x.EncounterDate, ListSortDirection.Descending);
                yield return new SortExpression<PriorAuthorization, string>("Status", x => x.AuthorizationStatus.Name);
                yield return new SortExpression<PriorAuthorization, string>("Type", x => x.AuthorizationType.Name);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            // Builds the whole SortExpressions collection and takes its first item, Encounter Date
            // descending. Reordering sortExpressions changes how a new DataSource is sorted.
            get { return SortExpressions.First(); }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return "Prior Authorizations";
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation request to the
            // view.
            return true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Marks the "Prior Auths" entry after the base navigation handling has run.
            WorkspaceService.SelectNavigationItem("Prior Auths", false);
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // Without this subscription, a change raised elsewhere would not reload the list.
            EventAggregator.Subscribe<PatientPriorAuthorizationChangedEvent>(OnPatientPriorAuthorizationChanged);
        }

        public void OnPatientPriorAuthorizationChanged(PatientPriorAuthorizationChangedEvent args)
        {
            // ExecuteLoadCommand reads only OnCompleted, which is null here. So the event either
            // builds the view or refreshes it when it isn't busy, whatever RefreshCache holds.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        #endregion
    }
}
