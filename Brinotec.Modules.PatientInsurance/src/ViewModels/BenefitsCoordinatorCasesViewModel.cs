/*
 * Lists benefit coordinator cases in a paged grid and opens a detail use case to add a case, add
 * an application to a case, or view one. The constructor wires the commands and a load strategy
 * that runs DataLoadCommand when the view is activated. ExecuteLoadCommand builds the grid's
 * collection view on the first call, scoped to the current division and to any patient in context,
 * and later calls only refresh the current page. Initialize subscribes to a cases-changed event
 * whose handler reruns the same load command. Sort and filter choices come from iterator
 * properties and are handed out as new collections on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Models;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism;
using Brinotec.Modules.PatientInsurance.Model;
using System.Windows;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using System.ComponentModel;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using System.Collections.ObjectModel;
using Brinotec.Client.Infrastructure.Events;
using System.Windows.Controls;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    public class BenefitsCoordinatorCasesViewModel : DataAwareViewModel
    {
        #region Constructors

        public BenefitsCoordinatorCasesViewModel()
        {
            ViewDetailCommand = new DelegateCommand<object>(OnViewDetailCommand);
            AddCaseCommand = new DelegateCommand<object>(OnAddCase);
            AddCaseApplicationCommand = new DelegateCommand<object>(OnAddCaseApplication);
            DataLoadCommand = new DelegateCommand<DataLoadParameters>(this.ExecuteLoadCommand);
            // DataLoadCommand is assigned just above because the strategy stores the command
            // instance as it is at this point; InitializeWhenActivated defers the first load until
            // activation.
            this.LoadStrategy = new DataLoadStrategy
            {

                InitializeOption = DataInitializeOptions.InitializeWhenActivated,
                DataLoadCommand = this.DataLoadCommand
            };
        }

        #endregion

        #region Properties

        public DelegateCommand<DataLoadParameters> DataLoadCommand
        {
            get;
            set;
        }

        public DelegateCommand<object> AddCaseCommand { get; set; }

        public DelegateCommand<object> AddCaseApplicationCommand { get; set; }    
        
        public DelegateCommand<object> ViewDetailCommand { get; set; }

        private void OnAddCase(object obj)
        {
            // No query parameters are passed, so the detail view opens without a case or action.
            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView");
        }

        private void OnAddCaseApplication(object obj)
        {
            // The `is` test also fails for null, so any argument that is not a case returns
            // without navigating.
            if (obj == null || !(obj is BenefitCoordinatorCase))
            {
                return;
            }
            var args = obj as BenefitCoordinatorCase;
            var queryParams = new UriQuery();
            // The action name, case and patient travel as query parameters, which the detail view
            // receives to attach a new application to this existing case.
            queryParams.Add("BenefitCasesAction", BenefitCasesAction.AddCaseApplication.ToString());
            queryParams.Add("CaseId", args.CaseId);
            queryParams.Add("PatientId", args.PatientId);
            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView", queryParams);
        }

        private void OnViewDetailCommand(object obj)
        {
            if (obj == null || !(obj is BenefitCoordinatorCase))
            {
                return;
            }
            var args = obj as BenefitCoordinatorCase;
            var queryParams = new UriQuery();
            // Only the case id is sent, with no action, unlike the add-application path.
            queryParams.Add("CaseId", args.CaseId);
            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView", queryParams);
        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService
        {
            get;
            set;
        }

        #endregion
        #region Methods
        private void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // Creation is queued on the UI dispatcher. OnCompleted is called only after
                // DataSource has been set, and only on this first-load path.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // When no patient is in context, null is passed in place of a patient id.
                    var patientId = AppContext.IsPatientInContext ? AppContext.PatientId : null;
                    // The initial sort is DefaultSortExpression, which is Date Assigned ascending.
                    DataSource = new DataGridCollectionView<BenefitCoordinatorCase>("BenefitCoordinatorCase", AppContext.CurrentDivision.ID, patientId, 20, null, DefaultSortExpression);

                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
            }
            else
            {
                // already loaded
                if (!DataSource.IsBusy)
                {                    
                    // The current page index is reloaded rather than the first page. While a load
                    // is running, the call does nothing, and on this path OnCompleted is never
                    // invoked.
                    DataSource.Refresh(DataSource.PageIndex);
                }
            }
        }        
        public DataGridCollectionView<BenefitCoordinatorCase> DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                this.dataSource = value;
                RaisePropertyChanged(() => this.DataSource);
            }
        }

        public List<BenefitCoordinatorCase> Cases
        {
            get
            {
                return this.cases;
            }

            set
            {
                this.cases = value;
                RaisePropertyChanged(() => this.Cases);
            }
        }

        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                // Each read enumerates the iterator again, so callers get a new collection holding
                // newly built expression objects.
                return new ObservableCollection<ISortExpression>(this.sortExpressions);
            }
        }

        public ObservableCollection<FilterExpression<BenefitCoordinatorCase>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<BenefitCoordinatorCase>>(this.filterExpressions);
            }
        }

        private IEnumerable<FilterExpression<BenefitCoordinatorCase>> filterExpressions
        {
            get
            {
                // The Status group has three children: All, with a null predicate; Open, where
                // Status.Id is "O"; and Closed, where it is "C". A case with a null Status matches
                // neither Open nor Closed. My Cases compares the assignee id with
                // AppContext.CurrentUser at the moment the predicate runs.
                yield return new FilterExpression<BenefitCoordinatorCase>("Status", null, FilterMode.Attribute)
                    // no filter
                    .Add(new FilterExpression<BenefitCoordinatorCase>("All", null, FilterMode.Attribute))
                    // Open
                    .Add(new FilterExpression<BenefitCoordinatorCase>("Open", (x => x.Status != null && x.Status.Id == "O"), FilterMode.Attribute))
                    // Closed
                    .Add(new FilterExpression<BenefitCoordinatorCase>("Closed", (x => x.Status != null && x.Status.Id == "C"), FilterMode.Attribute));
                // My Cases
                yield return new FilterExpression<BenefitCoordinatorCase>("My Cases", (x => x.AssignedTo.Id == this.AppContext.CurrentUser.Id), FilterMode.Attribute);
            }
        }

        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<BenefitCoordinatorCase, DateTime>("Date Assigned", (x => x.DateAssigned), ListSortDirection.Ascending);
                // A null Status sorts as a null name instead of throwing.
                yield return new SortExpression<BenefitCoordinatorCase, string>("Status", (x => x.Status == null ? null : x.Status.Name), ListSortDirection.Ascending);
                yield return new SortExpression<BenefitCoordinatorCase, string>("Patient", (x => x.Patient.Name), ListSortDirection.Ascending);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get
            {
                // Because SortExpressions is rebuilt on each read, every access returns a new Date
                // Assigned ascending instance.
                return SortExpressions.First();
            }
        }

        #endregion

        #region Event Handlers
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this view instance for every navigation request to
            // it, whatever the parameters.
            return true;
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The Benefits navigation item is re-selected on each arrival, including when the view
            // is reused.
            WorkspaceService.SelectNavigationItem("Benefits", false);
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // The subscription is made once in Initialize, so case changes published elsewhere
            // trigger a reload through OnPatientBenefitCasesChanged.
            EventAggregator.Subscribe<PatientBenefitCasesChangedEvent>(this.OnPatientBenefitCasesChanged);
        }

        public void OnPatientBenefitCasesChanged(PatientBenefitCasesChangedEvent args)
        {
            // ExecuteLoadCommand does not read RefreshCache. The effect is to create the data
            // source if it is absent, otherwise to refresh the current page, and to do nothing
            // while a load is busy.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }
        #endregion

        private DataGridCollectionView<BenefitCoordinatorCase> dataSource;
        private List<BenefitCoordinatorCase> cases;
    }
}
