/*
 * Lists scheduling resource groups in a paged server-side grid and opens the edit view to add or
 * change one. The grid queries "SchedulingResourceGroup/Search" for the current division, 17 rows
 * per page, sorted by Name ascending. It is filtered by SearchText, which is "~all" when no text
 * is given. Text changes normalize and encode the search value, then run DataLoadCommand. The
 * first load creates DataSource and later loads refresh it. Edit passes the selected group's ID
 * under "ResourceGroupId", the key the edit view model reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Client.Infrastructure.Util;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System.ComponentModel;
    using System.Windows;
    using Microsoft.Practices.Prism;

    [Export]
    public class ResourceGroupMaintenanceViewModel : TableMaintenanceItemViewModel
    {
        #region Fields
        private string _searchText;
        private SchedulingResourceGroup _selectedResourceGroup;
        private DataGridCollectionView<SchedulingResourceGroup> _dataSource;
        /// <summary>
        /// Bound flag; it follows SelectedResourceGroup, being true exactly when something is
        /// selected.
        /// </summary>
        private bool _canEditResourceGroup;
        private bool _canAddResourceGroup;
        #endregion

        #region Imports
        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }
        #endregion
        #region Constructors

        /// <summary>
        /// Both flags start false. Add is enabled only in Initialize, from the action catalog; edit
        /// is enabled only by a selection.
        /// </summary>
        public ResourceGroupMaintenanceViewModel()
        {
            CanAddResourceGroup = false;
            CanEditResourceGroup = false;

            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            AddResourceGroupCommand = new DelegateCommand(OnAddResourceGroup);
            EditResourceGroupCommand = new DelegateCommand(OnEditResourceGroup);
            DelayedTextChangeCommand = new DelegateCommand<string>(OnDelayedTextChangeCommand);

            // PageSize must be set before the first load, because it is passed to the DataSource
            // constructor.
            base.PageSize = 17;
            SearchText = "~all";
            base.DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);
            // LoadStrategy takes DataLoadCommand as it stands, so it must be built after the
            // command is assigned on the line above.
            base.LoadStrategy = new DataLoadStrategy { InitializeOption = DataInitializeOptions.WithCount, DataLoadCommand = this.DataLoadCommand };
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // Add permission comes from the action catalog key "CanAddClinic".
            CanAddResourceGroup = this.ActionCatalog.CanExecute("CanAddClinic");

        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the view
            // instead of creating a new one.
            return true;
        }

        #endregion

        #region Properties

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public SchedulingResourceGroup SelectedResourceGroup
        {
            get
            {
                return _selectedResourceGroup;
            }
            set
            {
                _selectedResourceGroup = value;
                RaisePropertyChanged(() => SelectedResourceGroup);
                CanEditResourceGroup = value != null;
            }
        }

        public DataGridCollectionView<SchedulingResourceGroup> DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public bool CanEditResourceGroup
        {
            get { return _canEditResourceGroup; }
            set
            {
                _canEditResourceGroup = value;
                RaisePropertyChanged(() => CanEditResourceGroup);
            }
        }

        public bool CanAddResourceGroup
        {
            get { return _canAddResourceGroup; }
            set
            {
                _canAddResourceGroup = value;
                RaisePropertyChanged(() => CanAddResourceGroup);
            }
        }

        /// <summary>
        /// Each read returns a new collection built from filterExpressions, which yields nothing,
        /// so the result is always empty.
        /// </summary>
        public ObservableCollection<FilterExpression<SchedulingResourceGroup>> FilterExpressions
        {
            get
            {
                return new ObservableCollection<FilterExpression<SchedulingResourceGroup>>(this.filterExpressions);
            }
        }

        /// <summary>
        /// A new Name-ascending sort is created on each read; it is used when DataSource is first
        /// constructed.
        /// </summary>
        public ISortExpression DefaultSortExpression
        {
            get
            {
                return new SortExpression<SchedulingResourceGroup, string>(
                    "Name",
                    x => x.Name,
                    ListSortDirection.Ascending);
            }
        }


        private IEnumerable<FilterExpression<SchedulingResourceGroup>> filterExpressions
        {
            get
            {
                yield break;
            }
        }
        #endregion

        #region Events

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Reloads the grid for the newly current division's ID.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }
        #endregion

        #region Commands
        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }

        public DelegateCommand DoubleClickCommand { get; private set; }

        public DelegateCommand AddResourceGroupCommand { get; private set; }

        public DelegateCommand EditResourceGroupCommand { get; private set; }
        
        #endregion
         
        #region Command Actions

        private void OnDoubleClick()
        {
            OnEditResourceGroup();
        }

        private void OnAddResourceGroup()
        {
            this.WorkspaceService.OpenApplicationUseCase("ResourceGroupMaintenanceEditView");
        }

        private void OnEditResourceGroup()
        {
            // Both checks guard against editing with no selection; CanEditResourceGroup is false
            // whenever the selection is null.
            if (SelectedResourceGroup == null || !CanEditResourceGroup)
            {
                return;
            }

            var args = new UriQuery { { "ResourceGroupId", SelectedResourceGroup.ID.ToString() } };
            this.WorkspaceService.OpenApplicationUseCase("ResourceGroupMaintenanceEditView", args);

        }

        private void OnDelayedTextChangeCommand(string text)
        {
            // Blank or null text becomes "~all". Otherwise the text is trimmed and upper-cased,
            // for example "  abc " becomes "ABC". The result is then passed through
            // DataEncoder.EncodeParameter, so the property changes twice.
            SearchText = string.IsNullOrWhiteSpace(text) ? "~all" : text.Trim().ToUpper();
            SearchText = DataEncoder.EncodeParameter(SearchText);
            // The parameters carry no OnCompleted callback, so this reload signals nothing when
            // done.
            this.DataLoadCommand.Execute(new DataLoadParameters());
        }

        #endregion
         
        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // Create the datasource and load it with a list of resource groups
            if (DataSource == null)
            {
                // The first load builds DataSource asynchronously on the UI dispatcher and returns
                // at once. SearchText and the division are read when the dispatched action runs,
                // and OnCompleted is called only after construction.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    DataSource = new DataGridCollectionView<SchedulingResourceGroup>("SchedulingResourceGroup/Search",
                        AppContext.CurrentDivision.ID, null, this.PageSize, null, this.DefaultSortExpression, SearchText);

                    // did we get an OnCompleted delegate?

                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });

                return;
            }

            // A load requested while the grid is busy is dropped, not queued.
            if (DataSource.IsBusy)
            {
                return;
            }

            // Later loads keep the current page index even when the search text has changed, and
            // pass the latest search value.
            var pageIndex = DataSource.PageIndex;
            DataSource.Refresh(pageIndex, _searchText);
        }
    }
}
