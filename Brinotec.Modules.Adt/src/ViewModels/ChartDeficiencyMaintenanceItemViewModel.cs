/*
 * Backs a maintenance screen that lists chart deficiencies in a paged, sortable, filterable grid
 * and opens an edit use case to add or change one. Typed search text goes through
 * DelayTextChangedCommand, where it is upper-cased and encoded into SearchText and passed to the
 * grid's Refresh. The same SearchText is the search argument when the load command first builds
 * DataSource. Selecting a row sets CanEditChartDeficiency, which gates both the edit command and
 * the double-click. Later loads and division changes refresh the existing DataSource instead of
 * rebuilding it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    public class ChartDeficiencyMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        private DataGridCollectionView<ChartDeficiency> dataSource;
        private string searchText;
        private int pageSize;
        private ChartDeficiency selectedChartDeficiency;
        private bool canEditChartDeficiency;

        #region Constructors

        public ChartDeficiencyMaintenanceItemViewModel()
        {
            // ~all is also the value stored whenever entered text is blank, so the first load and
            // a cleared search send the same search value.
            SearchText = "~all";
            AddChartDeficiencyCommand = new DelegateCommand(OnAddChartDeficiency);
            EditChartDeficiencyCommand = new DelegateCommand(OnEditChartDeficiency);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            DelayTextChangedCommand = new DelegateCommand<string>(OnDelayTextChanged);
            CanEditChartDeficiency = false;
            // Read only when ExecuteLoadCommand first creates DataSource.
            PageSize = 17;
        }

        #endregion

        #region Public Properties

        public DataGridCollectionView<ChartDeficiency> DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RaisePropertyChanged(() => DataSource); }
        }

        public string SearchText { 
            get { return searchText; }
            set { searchText = value; RaisePropertyChanged(() => SearchText); }
        }

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; RaisePropertyChanged(() => PageSize); }
        }

        public ChartDeficiency SelectedChartDeficiency
        {
            get { return selectedChartDeficiency; }
            set { 
                selectedChartDeficiency = value; 
                RaisePropertyChanged(() => SelectedChartDeficiency);
                // Keeps the edit gate in step with the selection, so setting the selection to null
                // disables editing.
                CanEditChartDeficiency = selectedChartDeficiency != null;
            }
        }

        public IEnumerable<FilterExpression<ChartDeficiency>> FilterExpressions
        {
            get
            {
                // All options sit under one Group and each uses Replace mode. ALL has no
                // predicate, and every other option matches one Grouping code exactly; for
                // example, OP REPORT keeps rows whose Grouping is OPR.
                yield return new FilterExpression<ChartDeficiency>("Group", mode: FilterMode.Replace)
                    .Add(new FilterExpression<ChartDeficiency>("ALL", mode: FilterMode.Replace))
                    .Add(new FilterExpression<ChartDeficiency>("A SHEET", x => x.Grouping == "ASH", mode: FilterMode.Replace))
                    .Add(new FilterExpression<ChartDeficiency>("OP REPORT", x => x.Grouping == "OPR", mode: FilterMode.Replace))
                    .Add(new FilterExpression<ChartDeficiency>("SIGNATURE", x => x.Grouping == "SIG", mode: FilterMode.Replace))
                    .Add(new FilterExpression<ChartDeficiency>("DSCH SUMMARY", x => x.Grouping == "SUM", mode: FilterMode.Replace))
                    .Add(new FilterExpression<ChartDeficiency>("ADMIN ONLY", x => x.Grouping == "ADM", mode: FilterMode.Replace));
            }
        }

        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                // Name comes first, so it becomes DefaultSortExpression. The Abbreviation entry
                // sorts on Synonym, and Active sorts descending.
                yield return new SortExpression<ChartDeficiency, string>("Name", x => x.Name, ListSortDirection.Ascending);
                yield return new SortExpression<ChartDeficiency, string>("Abbreviation", x => x.Synonym, ListSortDirection.Ascending);
                yield return new SortExpression<ChartDeficiency, bool>("Active", x => x.Active, ListSortDirection.Descending);
            }
        }

        /// <summary>
        /// Each read re-runs the iterator, so every call returns a new Name-ascending expression
        /// object.
        /// </summary>
        public ISortExpression DefaultSortExpression { get { return SortExpressions.FirstOrDefault(); } }

        public bool CanEditChartDeficiency
        {
            get { return canEditChartDeficiency; }
            set { canEditChartDeficiency = value; RaisePropertyChanged(() => CanEditChartDeficiency); }
        }

        public ICommand AddChartDeficiencyCommand { get; private set; }

        public ICommand EditChartDeficiencyCommand { get; private set; }

        public ICommand DoubleClickCommand { get; private set; }

        public ICommand DelayTextChangedCommand { get; private set; }

        #endregion

        #region Private Methods

        private void OnAddChartDeficiency()
        {
            WorkspaceService.OpenApplicationUseCase("ChartDeficiencyMaintenanceItemEditView", null, null);
        }

        private void OnEditChartDeficiency()
        {
            // Relies on the SelectedChartDeficiency setter keeping this flag equal to "selection
            // is non-null", so ID below is not read from a null selection.
            if (!CanEditChartDeficiency) return;

            var uri = new UriQuery();
            // The edit view receives the ID as a string query parameter; the add command passes no
            // query, so it opens the same view without a ChartDeficiencyId.
            uri.Add("ChartDeficiencyId", SelectedChartDeficiency.ID.ToString());
            WorkspaceService.OpenApplicationUseCase("ChartDeficiencyMaintenanceItemEditView", uri, null);
        }

        private void OnDoubleClick()
        {
            if(CanEditChartDeficiency) 
                OnEditChartDeficiency();
        }

        private void OnDelayTextChanged(string enteredText)
        {
            // searches are sent in upper case so both lower and upper case input are supported
            SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText.ToUpper();
            // Encoding runs after the blank check and upper-casing, so the stored SearchText,
            // which later reloads reuse, is the encoded form. For example, blank input stores the
            // encoded ~all.
            SearchText = DataEncoder.EncodeParameter(SearchText);
            // Unlike the reload in ExecuteLoadCommand, this overload passes no page index.
            DataSource.Refresh(SearchText);
        }

        #endregion

        #region Overrides

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // Creation is posted to the UI dispatcher, so DataSource is set and OnCompleted
                // runs after this method returns. OnCompleted is invoked only on this creation
                // path, not when an existing DataSource is refreshed.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DataSource = new DataGridCollectionView<ChartDeficiency>(
                        "ChartDeficiencies/Search",
                        AppContext.CurrentDivision.ID,
                        null,
                        PageSize,
                        null,
                        DefaultSortExpression,
                        new object[] { SearchText });

                    if(loadParams.OnCompleted != null)
                        loadParams.OnCompleted();
                });
            }
            else
            {
                // A load requested while the grid is busy is dropped, not queued.
                if (DataSource.IsBusy) return;
                // Passing the current page index back keeps the user on the page they were
                // viewing.
                var pageIndex = DataSource.PageIndex;
                DataSource.Refresh(pageIndex, SearchText);
            }
        }

        protected override void LoadData()
        {
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Switching division reloads the list for the new division ID. Before the first load
            // has created DataSource there is nothing to reload; that load reads the new division.
            if (DataSource != null)
                DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        #endregion
    }
}
