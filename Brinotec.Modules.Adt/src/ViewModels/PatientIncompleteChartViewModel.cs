/*
 * Shows a patient's incomplete charts as a paged grid and opens the edit use case for the selected
 * chart. Initialize subscribes to chart-change events for this patient and fetches the division's
 * ADT parameters. The load command builds the DataGridCollectionView on its first call and
 * refreshes it at the current page on later calls; the change event and returning to the view also
 * refresh it. Grid creation and refreshes are posted to the dispatcher, and a busy data source
 * skips a reload.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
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
    using Brinotec.Common;
    using Brinotec.Modules.Adt.Shared.Models;

    using ListSortDirection = System.ComponentModel.ListSortDirection;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientIncompleteChartViewModel : PatientScopedViewModel
    {
        private IncompleteChart selectedIncompleteChart;

        private GarralinAdtParameters garralinAdtParameters;

        private DataGridCollectionView<IncompleteChart> dataSource;


        public PatientIncompleteChartViewModel()
        {
            // Rows per grid page. It is read only when the data source is first created, so
            // changing it later does not resize an existing view.
            this.PageSize = 20;
            this.ViewIncompleteChartDetailCommand = new DelegateCommand(this.ExecuteViewIncompleteChartDetailComand);
        }

        #region Properties

        public int PageSize { get; set; }

        public IncompleteChart SelectedIncompleteChart
        {
            get
            {
                return this.selectedIncompleteChart;
            }

            set
            {
                this.selectedIncompleteChart = value;
                this.RaisePropertyChanged(() => SelectedIncompleteChart);
            }
        }

        public GarralinAdtParameters GarralinAdtParameters
        {
            get
            {
                return this.garralinAdtParameters;
            }

            set
            {
                this.garralinAdtParameters = value;
                this.RaisePropertyChanged(() => GarralinAdtParameters);
            }
        }

        #endregion

        #region IDataQueryable Members

        public IEnumerable<FilterExpression<IncompleteChart>> FilterExpressions
        {
            get
            {
                yield return null;
            }
        }

        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                // Orders the grid by chart ID, highest first. This single expression also becomes
                // the default sort.
                yield return new SortExpression<IncompleteChart, long>("Date", x => x.ID, ListSortDirection.Descending);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get
            {
                // Takes the one sort expression above; the result would be null only if
                // SortExpressions yielded nothing.
                return this.SortExpressions.FirstOrDefault();
            }
        }

        public DataGridCollectionView<IncompleteChart> DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                this.dataSource = value;
                this.RaisePropertyChanged(() => DataSource);
            }
        }


        #endregion

        #region Commands

        public ICommand ViewIncompleteChartDetailCommand { get; set; }

        #endregion

        private void ExecuteViewIncompleteChartDetailComand()
        {
            // Without a selection there is no chart ID to pass, so the command does nothing.
            if (this.SelectedIncompleteChart == null)
            {
                return;
            }

            // Query parameters for the edit view: the selected chart's ID and, below, the current
            // division ID.
            var keyValuePair = new UriQuery();
            keyValuePair.Add("IncompleteChartId", this.SelectedIncompleteChart.ID.ToString());

            // Ensure that a division id is passed so that a targeted division can be assumed when the use case is opened
            keyValuePair.Add("WardsDivisionId", this.AppContext.CurrentDivision.ID.ToString());
            this.PatientWorkspaceService.OpenPatientUseCase(this.PatientId, "PatientIncompleteChartEditView", keyValuePair);
        }
        public override string ToString()
        {
            return "Incomplete Charts";
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The grid reloads each time the view is navigated to again. Before the first load,
            // DataSource is null and the load command builds it instead.
            if (this.DataSource != null)
            {
                this.DataSource.Refresh();
            }
        }
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // The handler runs on the UI thread, and only for events that pass
            // PatientEventPredicate.
            this.EventAggregator.Subscribe<PatientIncompleteChartChangedEvent>(this.OnPatientIncompleteChartChanged, ThreadOption.UIThread, false, this.PatientEventPredicate);
            // The parameters arrive asynchronously and the property is set when they do, so it can
            // still be null while the grid is in use.
            this.DataQueryService.GetDataItem<GarralinAdtParameters>("GarralinAdtParameters", this.AppContext.CurrentDivision.ID.ToString()).Subscribe(iap => this.GarralinAdtParameters = iap);

        }
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // On the first load the grid view is constructed on the dispatcher, with the patient
            // ID as its only filter. The caller's OnCompleted callback runs right after
            // construction.
            if (this.DataSource == null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.DataSource = new DataGridCollectionView<IncompleteChart>(
                        "PatientIncompleteCharts",
                        this.AppContext.CurrentDivision.ID,
                        this.PatientId,
                        this.PageSize,
                        predicate: null,
                        defaultSort: this.DefaultSortExpression,
                        filters: new object[] { this.PatientId });
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
                
                // Returns at once; OnCompleted fires later from the dispatcher callback.
                return;
            }

            // A refresh already in progress is left to finish instead of starting a second one.
            if (this.DataSource.IsBusy)
            {
                return;
            }

            // The page index is captured before posting, so the refresh reloads the page being
            // viewed. For example, a user on page index 2 stays on page index 2.
            int pageIndex = this.DataSource.PageIndex;
            
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.DataSource.Refresh(pageIndex, newFilters: new object[] { this.PatientId });
            });
        }

        public void OnPatientIncompleteChartChanged(PatientIncompleteChartChangedEvent args)
        {
            // Ignores the event before the first load, when there is no grid yet, and while a
            // refresh is running.
            if (this.DataSource != null && !this.DataSource.IsBusy)
            {
                int pageIndex = this.DataSource.PageIndex;
                
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                       // Reloads the captured page with the patient ID as the filter argument.
                       this.DataSource.Refresh(pageIndex, this.PatientId);
                    });
            }
        }
    }
}
