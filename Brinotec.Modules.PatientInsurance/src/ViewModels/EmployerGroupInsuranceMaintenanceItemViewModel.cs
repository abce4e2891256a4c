/*
 * Backs a paged, searchable list of employer group insurance records for the current division, and
 * opens a separate edit use case to add or change a record. The first load builds the
 * DataGridCollectionView asynchronously on the UI dispatcher. Later loads refresh the page
 * currently shown. Typed search text arrives through the delayed text-changed command, is
 * normalised and encoded, and is then pushed into that view. The selected record drives
 * CanEditGroupInsurance, which gates both the edit command and double-click. The search and
 * division handlers dereference DataSource, so they rely on the first load having already created
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Infrastructure.Util;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// Contains logic for Employer Group Insurance Maintenance
    /// </summary>
    [Export]
    public class EmployerGroupInsuranceMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public EmployerGroupInsuranceMaintenanceItemViewModel()
        {
            AddGroupInsuranceCommand = new DelegateCommand(OnAddGroupInsurance);
            EditGroupInsuranceCommand = new DelegateCommand(OnEditGroupInsurance);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            DelayTextChangedCommand = new DelegateCommand<string>(OnDelayTextChanged);
            // Read only when the collection view is first created in ExecuteLoadCommand, so it
            // must be set before the first load to take effect.
            PageSize = 17;
            // Same token OnDelayTextChanged substitutes for blank input, and the one passed when
            // the view is created.
            SearchText = "~all";
        }
        #endregion

        #region Fields
        private int pageSize;
        private DataGridCollectionView<EmployerGroupInsurance> dataSource;
        private EmployerGroupInsurance selectedGroupInsurance;
        private bool canEditGroupInsurance;
        private string searchText;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the current page size.
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
            set
            {
                pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }

        /// <summary>
        /// Gets or sets the data source for view.
        /// </summary>
        public DataGridCollectionView<EmployerGroupInsurance> DataSource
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

        /// <summary>
        /// Gets or sets the currently selected group Insurance.
        /// </summary>
        public EmployerGroupInsurance SelectedGroupInsurance
        {
            get
            {
                return selectedGroupInsurance;
            }
            set
            {
                selectedGroupInsurance = value;
                RaisePropertyChanged(() => SelectedGroupInsurance);
                // Keeps the edit flag tied to the selection: clearing the selection to null turns
                // editing off.
                CanEditGroupInsurance = value != null;
            }
        }

        /// <summary>
        /// Gets or sets CanEditGroupInsurance property
        /// </summary>
        public bool CanEditGroupInsurance
        {
            get
            {
                return canEditGroupInsurance;
            }
            set
            {
                canEditGroupInsurance = value;                
                RaisePropertyChanged(() => CanEditGroupInsurance);
            }
        }

        /// <summary>
        /// Gets or sets the current search criteria
        /// </summary>
        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        /// <summary>
        /// Gets an ObservableCollection of available FilterExpression's.
        /// </summary>
        public ObservableCollection<FilterExpression<EmployerGroupInsurance>> FilterExpressions
        {
            get
            {
                // Builds a new collection on every read. The source sequence yields a single null,
                // so the collection holds one null entry rather than being empty.
                return new ObservableCollection<FilterExpression<EmployerGroupInsurance>>(filterExpressions);
            }
        }

        private IEnumerable<FilterExpression<EmployerGroupInsurance>> filterExpressions
        {
            get
            {
                yield return null;
            }
        }

        /// <summary>
        /// Gets an ObservableCollection of available SortExpression's.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions
        {
            get
            {
                // Builds a new collection on every read, so callers get fresh SortExpression
                // instances each time.
                return new ObservableCollection<ISortExpression>(sortExpressions);
            }
        }

        private IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                // Order matters: the first entry yielded here is what DefaultSortExpression
                // returns, so the list opens sorted by group name, ascending.
                yield return new SortExpression<EmployerGroupInsurance, String>("Group Name", (x => x.GroupName), ListSortDirection.Ascending);
                yield return new SortExpression<EmployerGroupInsurance, String>("Group Number", (x => x.GroupNumber), ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Gets the default SortExpression.
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            get
            {
                // Takes the first of the yielded sort expressions, Group Name ascending, and hands
                // it to the collection view when it is created.
                return SortExpressions.First();
            }
        }
        #endregion

        #region Command Properties
        /// <summary>
        /// Gets AddGroupInsuranceCommand
        /// </summary>
        public ICommand AddGroupInsuranceCommand { get; private set; }

        /// <summary>
        /// Gets EditGroupInsuranceCommand
        /// </summary>
        public ICommand EditGroupInsuranceCommand { get; private set; }

        /// <summary>
        /// Gets DoubleClickCommand
        /// </summary>
        public ICommand DoubleClickCommand { get; private set; }

        /// <summary>
        /// Gets DelayTextChangedCommand
        /// </summary>
        public ICommand DelayTextChangedCommand { get; private set; }
        #endregion

        #region Command Methods
        /// <summary>
        /// OnAddGroupInsurance method.
        /// </summary>
        private void OnAddGroupInsurance()
        {
            // Passes no query, unlike the edit path, which adds GroupInsuranceId; that missing ID
            // is the only difference between opening the edit view to add and to edit.
            WorkspaceService.OpenApplicationUseCase("EmployerGroupInsuranceMaintenanceItemEditView", null, null);
        }

        /// <summary>
        /// OnEditGroupInsurance method.
        /// </summary>
        private void OnEditGroupInsurance()
        {
            // CanEditGroupInsurance is set true by the selection setter only for a non-null item,
            // and the ID read below depends on that link.
            if (!CanEditGroupInsurance)
            {
                return;
            }
            UriQuery uriQuery = new UriQuery();
            // The record's ID is sent as a string query parameter to the same edit view that the
            // add command opens.
            uriQuery.Add("GroupInsuranceId", SelectedGroupInsurance.ID.ToString());
            WorkspaceService.OpenApplicationUseCase("EmployerGroupInsuranceMaintenanceItemEditView", uriQuery, null);
        }

        /// <summary>
        /// OnDoubleClick method. Launches Edit use case if an item is currently selected.
        /// </summary>
        private void OnDoubleClick()
        {            
            if (CanEditGroupInsurance)
            {
                // Double-click reuses the edit path, so it does nothing when no row is selected.
                OnEditGroupInsurance();
            }
        }

        /// <summary>
        /// OnDelayTextChanged method.
        /// </summary>
        private void OnDelayTextChanged(string enteredText)
        {
            // Blank or null input becomes "~all"; otherwise the text is trimmed and upper-cased,
            // for example "  smith " becomes "SMITH".
            SearchText = string.IsNullOrWhiteSpace(enteredText) ? "~all" : enteredText.Trim().ToUpper();
            // SearchText is overwritten with its encoded form, so later page refreshes in
            // ExecuteLoadCommand reuse the encoded value.
            SearchText = DataEncoder.EncodeParameter(SearchText);
            // Needs DataSource to exist: text entered before the first load's dispatcher callback
            // runs would hit a null view.
            DataSource.Refresh(SearchText);
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Executes a data load command to populate the view.
        /// </summary>
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // Creation is queued on the UI dispatcher, so DataSource stays null until the
                // callback runs. OnCompleted is invoked inside that callback, only after the view
                // exists.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Binds the view to the "EmployerGroupInsurance/Search" route and the current
                    // division. It starts with the "~all" search rather than SearchText, using the
                    // page size and default sort set up earlier.
                    DataSource = new DataGridCollectionView<EmployerGroupInsurance>("EmployerGroupInsurance/Search", this.AppContext.CurrentDivision.ID, null, PageSize, null, DefaultSortExpression, "~all");

                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
            }
            else
            {
                // Skips the refresh while the view is already loading, avoiding overlapping
                // requests.
                if (DataSource.IsBusy)
                {
                    return;
                }
                // Reloading with the current page index keeps the user on the same page instead of
                // jumping back to the first.
                int pageIndex = DataSource.PageIndex;
                DataSource.Refresh(pageIndex, SearchText);
            }
        }

        /// <summary>
        /// Calls the data load command.
        /// </summary>
        protected override void LoadData()
        {
            // Every load goes through DataLoadCommand. Its handler, ExecuteLoadCommand, either
            // creates the view or refreshes it.
            DataLoadCommand.Execute(new DataLoadParameters() { RefreshCache = true });
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// OnDivisionChanged method.
        /// </summary>
        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Reloads the list for the newly selected division. Like the search handler, it
            // assumes the first load has already created DataSource.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }
        #endregion
    }
}
