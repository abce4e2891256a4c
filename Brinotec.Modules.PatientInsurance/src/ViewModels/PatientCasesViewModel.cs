/*
 * Lists a patient's benefit coordinator cases in a paged, sortable, filterable collection view,
 * and opens the case detail use case to view a case, add a case application or add a new case.
 * Initialize subscribes to case-change events for this patient, and each such event reruns the
 * data load with RefreshCache set. ExecuteLoadCommand builds the collection view on the dispatcher
 * the first time and refreshes it afterwards unless it is busy. Sort and filter options are
 * rebuilt from iterator properties on every read, and the first sort option, Date Assigned, is the
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using System.Collections.ObjectModel;
using System.Windows;

using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Commands;

using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Services;

using Brinotec.Modules.PatientInsurance.Model;
using Brinotec.Modules.PatientInsurance.Models;

using Brinotec.Client.Infrastructure.Controls.ListBoxEx;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientCasesViewModel : PatientScopedViewModel
    {
        public PatientCasesViewModel()
        {           
            // All three commands receive the bound item as an object, but only the view and
            // add-application handlers require it to be a case.
            ViewDetailCommand = new DelegateCommand<object>(OnViewDetailCommand);
            AddCaseCommand = new DelegateCommand<object>(OnAddCase);
            AddCaseApplicationCommand = new DelegateCommand<object>(OnAddCaseApplication);
        } 

        #region Commands

        public DelegateCommand<object> AddCaseCommand { get; set; }
        public DelegateCommand<object> AddCaseApplicationCommand { get; set; }
        public DelegateCommand<object> ViewDetailCommand { get; set; }

        private void OnViewDetailCommand(Object obj)
        {
            // Anything other than a BenefitCoordinatorCase, including null, is ignored, so the
            // command does nothing without a selected case.
            if (obj == null || !(obj is BenefitCoordinatorCase))
                return;

            BenefitCoordinatorCase @case = (obj as BenefitCoordinatorCase);

            var navParams = new UriQuery();          
            navParams.Add("CaseId", @case.CaseId);
            navParams.Add("PatientId", PatientId);

            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView", navParams, null);
        }

        private void OnAddCaseApplication(Object obj)
        {
            if (obj == null || !(obj is BenefitCoordinatorCase))
                return;

            BenefitCoordinatorCase @case = (obj as BenefitCoordinatorCase);

            var navParams = new UriQuery();
            // This opens the same target view as viewing a case, but the BenefitCasesAction entry
            // marks that an application should be added to that case.
            navParams.Add("BenefitCasesAction", BenefitCasesAction.AddCaseApplication.ToString());
            navParams.Add("CaseId", @case.CaseId);
            navParams.Add("PatientId", PatientId);

            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView", navParams, null);
        }

        private void OnAddCase(Object obj)
        {
            // No CaseId is passed, and that is what separates adding a new case from opening an
            // existing one.
            var navParams = new UriQuery();          
            navParams.Add("PatientId", PatientId);
            
            WorkspaceService.OpenApplicationUseCase("BenefitCoordinatorCaseDetailView", navParams, null);
        }
        #endregion


       
        
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
           
            // PatientEventPredicate limits delivery to events for this patient, which are handled
            // on the UI thread; passing false means the aggregator keeps no strong reference to
            // this subscriber.
            EventAggregator.Subscribe<PatientBenefitCasesChangedEvent>(OnPatientBenefitCasesChangedEvent, ThreadOption.UIThread, false, PatientEventPredicate);
        }
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // The collection view is built on the dispatcher thread, and OnCompleted is
                // invoked only on this first-creation path, after DataSource has been set.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // The predicate keeps only cases whose PatientId matches this view model's
                    // patient, and ordering starts from DefaultSortExpression.
                    DataSource = new DataGridCollectionView<BenefitCoordinatorCase>(
                        "BenefitCoordinatorCase",
                        AppContext.CurrentDivision.ID,
                        PatientId,
                        20,
                        p => p.PatientId == PatientId,
                        DefaultSortExpression
                     );

                    if (loadParams.OnCompleted != null)
                        loadParams.OnCompleted();
                });
            }
            else if (!DataSource.IsBusy)
            {
                DataSource.Refresh();
            }
        }


        public override string ToString()
        {
            return "Benefits Cases";
        }



        private DataGridCollectionView<BenefitCoordinatorCase> dataSource;
        public DataGridCollectionView<BenefitCoordinatorCase> DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                dataSource = value;  
                RaisePropertyChanged(() => DataSource);
                
            }
        }


        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                // A fresh collection is built from the iterator on every read, so the sort
                // expression objects are new each time.
                return new ObservableCollection<ISortExpression>(sortExpressions);
            }
        }
        
       
        public ObservableCollection<FilterExpression<BenefitCoordinatorCase>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<BenefitCoordinatorCase>>(filterExpressions);
            }

        }

        IEnumerable<FilterExpression<BenefitCoordinatorCase>> filterExpressions
        {
            get
            {
                // Status is a parent filter with three children: All has no predicate, while Open
                // and Closed match status Id O or C and reject cases that have no status.
                yield return new FilterExpression<BenefitCoordinatorCase>("Status").Add(new FilterExpression<BenefitCoordinatorCase>("All"))
                                .Add(new FilterExpression<BenefitCoordinatorCase>("Open", x => x.Status != null && x.Status.Id == "O"))
                                .Add(new FilterExpression<BenefitCoordinatorCase>("Closed", x => x.Status != null && x.Status.Id == "C"));
                
             
                // This matches cases whose AssignedTo.Id equals the signed-in user's Id.
                yield return new FilterExpression<BenefitCoordinatorCase>("My Cases", x => x.AssignedTo.Id == AppContext.CurrentUser.Id);
            }
        }

        
       
         
        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<BenefitCoordinatorCase, DateTime>("Date Assigned", x => x.DateAssigned);
                // A case without a status sorts by a null name instead of throwing.
                yield return new SortExpression<BenefitCoordinatorCase, string>("Status", x => x.Status == null ? null : x.Status.Name);
            }
        }
       
        
        public ObservableCollection<IGroupExpression> GroupExpressions
        {
            get
            {
                return new ObservableCollection<IGroupExpression>();
            }
        }
        
        public ISortExpression DefaultSortExpression
        {
            get
            {
                // Date Assigned is yielded first, so it becomes the default sort.
                return SortExpressions.First();
            }
        }
 
        
          
        
        #region Events Methods
        public void OnPatientBenefitCasesChangedEvent(PatientBenefitCasesChangedEvent obj)
        {
            // The event payload is not inspected; only the arrival of the event matters.
            DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }
        #endregion

    }
}
