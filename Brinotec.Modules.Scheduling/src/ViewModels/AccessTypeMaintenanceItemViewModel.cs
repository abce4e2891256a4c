/*
 * Lists access types in a paged, searchable grid. The first load creates a DataGridCollectionView
 * on the UI dispatcher over the AccessType/Search endpoint for the current division, 17 rows a
 * page, sorted by name. Later loads refresh the current page with the current search text. Typing,
 * handled after a delay, turns the text into an encoded upper-case search term, or "~all" when
 * blank. A double-click or the edit command opens the full-page editor with the selected type's
 * id. The add command opens the popup editor, and changing the division refreshes the grid for the
 * new division.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Views;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// The access types of the scheduling table maintenance (GET AccessType/Search). A new type
    /// is added in the access type popup, an existing one edited in the access type edit view.
    /// </summary>
    [Export]
    public class AccessTypeMaintenanceItemViewModel : TableMaintenanceItemViewModel
    {
        private string searchText;
        private AccessType selectedAccessType;
        private DataGridCollectionView<AccessType> dataSource;
        private bool canEditAccessType;
        private bool canAddAccessType;

        public AccessTypeMaintenanceItemViewModel()
        {
            DoubleClickCommand = new DelegateCommand(OnEditAccessType);
            AddAccessTypeCommand = new DelegateCommand(OnAddAccessType);
            EditAccessTypeCommand = new DelegateCommand(OnEditAccessType);
            DelayedTextChangeCommand = new DelegateCommand<string>(OnDelayedTextChangeCommand);
            // Page size and the "~all" search term must be set before the first load, because
            // ExecuteLoadCommand passes both into the new collection view.
            PageSize = 17;
            SearchText = "~all";
        }

        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }

        public string SearchText
        {
            get { return searchText; }
            set { searchText = value; RaisePropertyChanged(() => SearchText); }
        }

        public AccessType SelectedAccessType
        {
            get { return selectedAccessType; }
            set
            {
                selectedAccessType = value;
                RaisePropertyChanged(() => SelectedAccessType);
                // Edit is enabled only while a row is selected; clearing the selection disables
                // it.
                CanEditAccessType = value != null;
            }
        }

        public DataGridCollectionView<AccessType> DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RaisePropertyChanged(() => DataSource); }
        }

        public bool CanEditAccessType
        {
            get { return canEditAccessType; }
            set { canEditAccessType = value; RaisePropertyChanged(() => CanEditAccessType); }
        }

        public bool CanAddAccessType
        {
            get { return canAddAccessType; }
            set { canAddAccessType = value; RaisePropertyChanged(() => CanAddAccessType); }
        }

        public ISortExpression DefaultSortExpression
        {
            // A fresh sort object on each read: by Name, ascending.
            get { return new SortExpression<AccessType, string>("Name", x => x.Name, ListSortDirection.Ascending); }
        }

        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }

        public DelegateCommand DoubleClickCommand { get; private set; }

        public DelegateCommand AddAccessTypeCommand { get; private set; }

        public DelegateCommand EditAccessTypeCommand { get; private set; }

        public override void Initialize(NavigationContext navigationContext)
        {
            // Adding is enabled only when the action catalog allows "CanAddClinic".
            CanAddAccessType = ActionCatalog.CanExecute("CanAddClinic");
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Refreshes with the new division's ID; this relies on DataSource already having been
            // created by a load.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        private void OnAddAccessType()
        {
            PopupUseCaseService.OpenChildUseCase<AccessTypePopupEditView>("Brinotec.Modules.Scheduling.Views.AccessTypePopupEditView");
        }

        private void OnEditAccessType()
        {
            // Shared by the double-click and edit commands, so a double-click with no selection,
            // or while editing is disabled, does nothing.
            if (SelectedAccessType == null || !CanEditAccessType)
            {
                return;
            }

            // The id goes as a string under "AccessTypeId", the parameter name the edit view
            // model's Initialize reads.
            WorkspaceService.OpenApplicationUseCase("AccessTypeMaintenanceItemEditView", new UriQuery { { "AccessTypeId", SelectedAccessType.ID.ToString() } });
        }

        private void OnDelayedTextChangeCommand(string text)
        {
            // For example, "  intake " is trimmed and upper-cased to "INTAKE", then encoded for
            // use in the request. Blank or whitespace-only text falls back to "~all". The reload
            // then starts from a fresh DataLoadParameters.
            SearchText = string.IsNullOrWhiteSpace(text) ? "~all" : DataEncoder.EncodeParameter(text.Trim().ToUpper());
            DataLoadCommand.Execute(new DataLoadParameters());
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // The view is created on the UI dispatcher, and the caller's OnCompleted runs only
                // after that. The early return means the first load never also runs a Refresh.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        DataSource = new DataGridCollectionView<AccessType>("AccessType/Search", AppContext.CurrentDivision.ID, null, PageSize, null, DefaultSortExpression, SearchText);
                        if (loadParams.OnCompleted != null)
                        {
                            loadParams.OnCompleted();
                        }
                    });
                return;
            }

            // A refresh is skipped while the view is still loading. It keeps the current page
            // index and applies the current SearchText.
            if (!DataSource.IsBusy)
            {
                DataSource.Refresh(DataSource.PageIndex, SearchText);
            }
        }
    }
}
