/*
 * Backs a paged, searchable grid of incomplete charts for the current division and opens a
 * selected chart in the patient workspace. The constructor sets page size 16 and search text
 * "~all" and wires the commands. ExecuteLoadCommand and division changes each build a new
 * DataSource on the dispatcher, while navigation, IncompleteChart reloads and chart-changed events
 * only refresh the existing one. The ward filter is built from State.Wards once ADT state loads,
 * and rebuilt each time the shared WardsLoadedCommand fires.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    public class AdtIncompleteChartViewModel : AdtViewModelBase
	{
        /// <summary>
        /// Supplied by MEF; used only to open the chart detail view.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

		/// <summary>
		/// Null until the dispatcher callback in ExecuteLoadCommand runs, which is why the refresh
		/// handlers check it first; it is replaced wholesale, never mutated.
		/// </summary>
		private DataGridCollectionView<IncompleteChart> dataSource;
		public DataGridCollectionView<IncompleteChart> DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = value;
				RaisePropertyChanged(() => DataSource);
			}
		}
		
		/// <summary>
		/// Holds "~all" in place of blank input, otherwise the upper-cased entered text; passed to
		/// each new DataSource and to Refresh.
		/// </summary>
		private string searchText;
		public string SearchText
		{
			get { return searchText; }
			set
			{
				searchText = value;
				RaisePropertyChanged(() => SearchText);
			}
		}

		private int pageSize;
		public int PageSize
		{
			get { return pageSize; }
			set
			{
				pageSize = value;
				RaisePropertyChanged(() => PageSize);
			}
		}

		private IncompleteChart selectedIncompleteChart;
		public IncompleteChart SelectedIncompleteChart
		{
			get { return selectedIncompleteChart; }
			set
			{
				selectedIncompleteChart = value;
				RaisePropertyChanged(() => SelectedIncompleteChart);
				((DelegateCommand)ViewIncompleteChartDetailCommand).RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Null until GetWardsFromState runs and reset to null on division change, so
		/// FilterExpressions can yield null as its first group.
		/// </summary>
		private FilterExpression<IncompleteChart> wardFilter; 

		public IEnumerable<FilterExpression<IncompleteChart>> FilterExpressions
		{
			get
			{
				yield return wardFilter;

				// "All" carries a null predicate; members of this group use Single mode, unlike
				// the ward and type entries, which use Multiple.
				yield return new FilterExpression<IncompleteChart>("Category", null, FilterMode.Single)
					.Add(new FilterExpression<IncompleteChart>("All", null, FilterMode.Single))
					.Add(new FilterExpression<IncompleteChart>("Hospitalization", x => x.TypeOfVisit == "HOSPITALIZATION", FilterMode.Single))
					.Add(new FilterExpression<IncompleteChart>("In Hospital", x => x.TypeOfVisit == "IN HOSPITAL", FilterMode.Single))
					.Add(new FilterExpression<IncompleteChart>("Observation", x => x.TypeOfVisit == "OBSERVATION", FilterMode.Single))
					.Add(new FilterExpression<IncompleteChart>("Ambulatory", x => x.TypeOfVisit == "AMBULATORY", FilterMode.Single));

				// Both entries are Multiple, so incomplete and complete can be selected together.
				yield return new FilterExpression<IncompleteChart>("Type", null, FilterMode.Single)
					.Add(new FilterExpression<IncompleteChart>("Incomplete", x => x.IsChartIncomplete == true, FilterMode.Multiple))
					.Add(new FilterExpression<IncompleteChart>("Complete", x => x.IsChartIncomplete == false, FilterMode.Multiple));
			}
		}

		public IEnumerable<ISortExpression> SortExpressions
		{
			get
			{
				yield return new SortExpression<IncompleteChart, string>("Service", x => x.Service.Name);
				yield return new SortExpression<IncompleteChart, string>("Patient", x => x.Patient.Name);
				yield return new SortExpression<IncompleteChart, string>("Category", x => x.TypeOfVisit);
				// Both discharge-date sorts key on BeginDate and differ only in direction.
				yield return new SortExpression<IncompleteChart, System.DateTime>("Discharge Date Asc", x => x.BeginDate);
				yield return new SortExpression<IncompleteChart, System.DateTime>("Discharge Date Desc", x => x.BeginDate, ListSortDirection.Descending);
			}
		}

		public ISortExpression DefaultSortExpression
		{
			// SortExpressions is an iterator, so each read builds fresh instances; lookup is by
			// label text and yields null if no label matches.
			get { return SortExpressions.FirstOrDefault(x => x.Text == "Discharge Date Asc"); }
		}

		public ICommand DelayTextChangedCommand { get; private set; }
		public ICommand DoubleClickCommand { get; private set; }
	    public ICommand ViewIncompleteChartDetailCommand { get; private set; }

		/// <summary>
		/// Registered with State.WardsLoadedCommand in OnAdtStateLoaded so the ward filter follows
		/// later ward loads.
		/// </summary>
		public ICommand WardsLoadedCommand { get; set; }

		public AdtIncompleteChartViewModel()
		{
		    DoubleClickCommand = new DelegateCommand(OnDoubleClick);
		    DelayTextChangedCommand = new DelegateCommand<string>(OnDelayTextChanged);
		    ViewIncompleteChartDetailCommand = new DelegateCommand(OnViewIncompleteChartDetail, CanViewIncompleteChartDetail);

			// Set before any load because ExecuteLoadCommand and OnDivisionChanged read both
			// values.
			PageSize = 16;
			SearchText = "~all";
			WardsLoadedCommand = new DelegateCommand(GetWardsFromState);
		}

        #region Implementation

        private void OnDelayTextChanged(string enteredText)
		{
			// For example "smith" becomes "SMITH", and "  " becomes "~all".
			SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText.ToUpper();
			DataSource.Refresh(SearchText);
		}

		private static void OnDoubleClick()
		{
		}

	    private void OnViewIncompleteChartDetail()
	    {
            // Return Uri MUST match the view bound to the Navigation request for this view model
            var queryPartList = new UriQuery
                                {
                                    { "IncompleteChartId", SelectedIncompleteChart.ID.ToString() },
                                    { "ReturnUri", "AdtIncompleteChartView" },
                                };

            // The chart ID and return view name travel as query parameters;
            // CanViewIncompleteChartDetail ensures Patient is non-null here.
            PatientWorkspaceService.OpenPatientUseCase(SelectedIncompleteChart.Patient.ID, "PatientIncompleteChartEditView", queryPartList);
	    }

	    private bool CanViewIncompleteChartDetail()
	    {
	        return SelectedIncompleteChart != null && SelectedIncompleteChart.Patient != null;
	    }

        protected override void OnAdtStateLoaded()
		{
			// Base runs first so State is loaded before wards are read and the command is
			// registered.
			base.OnAdtStateLoaded();
			GetWardsFromState();

		    State.WardsLoadedCommand.RegisterCommand(WardsLoadedCommand);
		}

		protected override void ExecuteLoadCommand(DataLoadParameters loadParameters)
		{
            // Runs on the UI thread; passes the division ID, page size, a predicate for incomplete
            // charts, the default sort and the current search text.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                DataSource = new DataGridCollectionView<IncompleteChart>("IncompleteChart/Search", AppContext.CurrentDivision.ID, null, PageSize, x => x.IsChartIncomplete == true, DefaultSortExpression, SearchText);
                                            });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
			// Always refresh when navigated to after the view is constructed.
			if(DataSource != null)
				Deployment.Current.Dispatcher.BeginInvoke(() => DataSource.Refresh());
            
			// The refresh is only queued, so the base navigation logic runs before it.
			base.OnNavigatedTo(navigationContext);
        }

		public override void OnDivisionChanged(DivisionChangedEvent args)
		{
			Deployment.Current.Dispatcher.BeginInvoke(() =>
											{
												// Wards belong to the previous division; the grid
												// has no ward filter until GetWardsFromState runs
												// again.
												wardFilter = null;

												RaisePropertyChanged(() => FilterExpressions);
												DataSource = new DataGridCollectionView<IncompleteChart>("IncompleteChart/Search", AppContext.CurrentDivision.ID, null, PageSize, x => x.IsChartIncomplete == true, DefaultSortExpression, SearchText);
											});
		}

		public override void Initialize(NavigationContext navigationContext)
		{
			base.Initialize(navigationContext);
			// Delivered on the UI thread, so the handler can touch DataSource without dispatching.
			EventAggregator.Subscribe<PatientIncompleteChartChangedEvent>(OnPatientIncompleteChartChanged, ThreadOption.UIThread);
		}

		protected override void ExecuteReloadDataCommand(object mode)
		{
			// Ignores reloads meant for other ADT modes and reloads arriving before the first
			// load.
			if((AdtViewMode) mode != AdtViewMode.IncompleteChart || DataSource == null)
				return;

			Deployment.Current.Dispatcher.BeginInvoke(() => DataSource.Refresh());
		}

		private void GetWardsFromState()
		{
			// Rebuilt from scratch each call, so repeated ward loads do not duplicate entries.
			wardFilter = new FilterExpression<IncompleteChart>("Ward", null, FilterMode.Single);
			wardFilter.Add(new FilterExpression<IncompleteChart>("All", null, FilterMode.Single));

			foreach(var ward in State.Wards)
			{
				// Each predicate captures its own ward name, read once at build time.
				var value = ward.Name;
				wardFilter.Add(new FilterExpression<IncompleteChart>(value, x => x.DischargeWard == value, FilterMode.Multiple));
			}

            // Lets bound filter panels re-read the groups, including the new ward group.
            RaisePropertyChanged(() => FilterExpressions);
		}

		/// <summary>
		/// Skipped while a fetch is in progress, so a change during loading triggers no second
		/// request.
		/// </summary>
		public void OnPatientIncompleteChartChanged(PatientIncompleteChartChangedEvent args)
		{
			// Always call refresh so that total count is updated ...
			if(DataSource != null && !DataSource.IsBusy)
				DataSource.Refresh();
		}

        #endregion
    }
}
