/*
 * Drives a paged, searchable list of insurers and hands adding and editing to a separate edit use
 * case. The first call to ExecuteLoadCommand builds the DataGridCollectionView from the current
 * division, PageSize, the Name sort and SearchText. After that, loads, typed searches and division
 * changes only refresh that same view. The selection sets CanEditInsurer, which the edit and
 * double-click commands check before opening the edit view with the insurer's id. Typing and
 * loading share SearchText, so a reload keeps the last search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Util;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// Contains logic for Insurer Maintenance: the insurers of Insurer/Search, a page at a time, with
    /// add and edit through InsuranceMaintenanceItemEditView.
    /// </summary>
    [Export]
    public class InsuranceMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public InsuranceMaintenanceItemViewModel()
        {
            AddInsuranceCommand = new DelegateCommand(OnAddInsurance);
            EditInsuranceCommand = new DelegateCommand(OnEditInsurance);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            DelayTextChangedCommand = new DelegateCommand<string>(OnDelayTextChanged);
            // PageSize and SearchText must be set before the first load, because
            // ExecuteLoadCommand passes both into the new view; "~all" makes the first page show
            // every insurer.
            PageSize = 17;
            SearchText = "~all";
        }
        #endregion

        #region Fields
        private DataGridCollectionView<Insurer> dataSource;
        private Insurer selectedInsurer;
        private bool canEditInsurer;
        private string searchText;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the data source for view.
        /// </summary>
        public DataGridCollectionView<Insurer> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected insurer; editing needs one.
        /// </summary>
        public Insurer SelectedInsurer
        {
            get { return selectedInsurer; }
            set
            {
                selectedInsurer = value;
                RaisePropertyChanged(() => SelectedInsurer);
                // Keeps CanEditInsurer in step with the selection, so clearing the selection to
                // null turns editing off.
                CanEditInsurer = value != null;
            }
        }

        /// <summary>
        /// Gets or sets CanEditInsurer property
        /// </summary>
        public bool CanEditInsurer
        {
            get { return canEditInsurer; }
            set
            {
                canEditInsurer = value;
                RaisePropertyChanged(() => CanEditInsurer);
            }
        }

        /// <summary>
        /// Gets or sets the current search criteria ("~all" for every insurer)
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        /// <summary>
        /// Gets an ObservableCollection of available SortExpression's.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions
        {
            // Each read builds a new collection from the iterator below, so every binding gets its
            // own copy. The order, Name then City, comes from the order of the yield statements.
            get { return new ObservableCollection<ISortExpression>(sortExpressions); }
        }

        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<Insurer, string>("Name", x => x.Name, ListSortDirection.Ascending);
                yield return new SortExpression<Insurer, string>("City", x => x.City, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Gets the default SortExpression (by name).
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            // Takes the first item of that order, so the default sort is Name ascending; putting
            // the City line first would change the initial sort.
            get { return SortExpressions.First(); }
        }
        #endregion

        #region Command Properties
        public ICommand AddInsuranceCommand { get; private set; }

        public ICommand EditInsuranceCommand { get; private set; }

        public ICommand DoubleClickCommand { get; private set; }

        public ICommand DelayTextChangedCommand { get; private set; }
        #endregion

        #region Command Methods
        private void OnAddInsurance()
        {
            // Passes no query, unlike the edit path, so the edit view opens without an
            // InsuranceId.
            WorkspaceService.OpenApplicationUseCase("InsuranceMaintenanceItemEditView", null, null);
        }

        /// <summary>
        /// The edit view reads the insurer's id from the InsuranceId parameter.
        /// </summary>
        private void OnEditInsurance()
        {
            // Nothing opens without a selection. The SelectedInsurer setter sets this flag, so the
            // check also covers the command being run from something other than a double-click.
            if (!CanEditInsurer)
            {
                return;
            }

            var uriQuery = new UriQuery();
            uriQuery.Add("InsuranceId", SelectedInsurer.ID.ToString());
            WorkspaceService.OpenApplicationUseCase("InsuranceMaintenanceItemEditView", uriQuery, null);
        }

        private void OnDoubleClick()
        {
            if (CanEditInsurer)
            {
                OnEditInsurance();
            }
        }

        /// <summary>
        /// Empty text lists every insurer; other text is trimmed, upper-cased and encoded as the
        /// search the server decodes.
        /// </summary>
        private void OnDelayTextChanged(string enteredText)
        {
            // Example: "  mutual " becomes "MUTUAL" and is then encoded; blank or null text falls
            // back to "~all", which is encoded too. SearchText ends up holding the encoded form,
            // and later loads send it as is.
            SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText.Trim().ToUpper();
            SearchText = DataEncoder.EncodeParameter(SearchText);
            // Before the first load there is no view to refresh; the stored SearchText is used
            // when ExecuteLoadCommand creates the view.
            if (DataSource != null)
            {
                DataSource.Refresh(SearchText);
            }
        }
        #endregion

        #region Abstract Methods
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // The view is created through the UI dispatcher and queued rather than run inline,
                // so OnCompleted fires only after DataSource has been assigned. Only this
                // first-load branch calls OnCompleted.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DataSource = new DataGridCollectionView<Insurer>("Insurer/Search", this.AppContext.CurrentDivision.ID, null, PageSize, null, DefaultSortExpression, SearchText);

                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
            }
            else
            {
                // If a request is already running, this load does nothing instead of starting a
                // second one.
                if (DataSource.IsBusy)
                {
                    return;
                }

                // Reloads the current page with the current search rather than returning to the
                // first page.
                DataSource.Refresh(DataSource.PageIndex, SearchText);
            }
        }

        protected override void LoadData()
        {
            DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }
        #endregion

        #region Event Methods
        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Before the first load there is nothing to refresh; the view built later reads
            // AppContext.CurrentDivision itself.
            if (DataSource != null)
            {
                DataSource.Refresh(AppContext.CurrentDivision.ID);
            }
        }
        #endregion
    }
}
