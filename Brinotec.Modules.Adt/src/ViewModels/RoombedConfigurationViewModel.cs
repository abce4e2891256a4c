/*
 * Drives a paged, searchable grid of room beds for the current division and opens an edit use case
 * to add, bulk-add or edit a bed. The constructor sets the page size and initial search text.
 * Initialize then builds the DataGridCollectionView from them, so it must run before any handler
 * touches DataSource. Search text changes, division changes and room bed configuration or
 * activation events each end in a DataSource.Refresh call. Editing is allowed only while a row is
 * selected; adding depends on an action-catalog permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Modules.Adt.Shared.Models;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using System.ComponentModel;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.Adt.Events;

namespace Brinotec.Modules.Adt.ViewModels
{
    [Export]
    public class RoombedConfigurationViewModel : NavigationAwareViewModel
    {
        RoomBed selectedRoombed;
        public RoomBed SelectedRoombed
        {
            get
            {
                return selectedRoombed;
            }
            set
            {
                selectedRoombed = value;
                RaisePropertyChanged(() => SelectedRoombed);
                // Selecting a row enables editing and clearing the selection disables it, so the
                // edit and double-click commands do nothing without a selected row.
                CanEditRoomBed = (value != null);
            }
        }

        bool canEditRoomBed;
        public bool CanEditRoomBed
        {
            get
            {
                return canEditRoomBed;
            }
            set
            {
                canEditRoomBed = value;
                RaisePropertyChanged(() => CanEditRoomBed);
            }
        }

        bool canAddRoomBed;
        public bool CanAddRoomBed
        {
            get
            {
                return canAddRoomBed;
            }
            set
            {
                canAddRoomBed = value;
                RaisePropertyChanged(() => CanAddRoomBed);
            }
        }

        DataGridCollectionView<RoomBed> dataSource;
        public DataGridCollectionView<RoomBed> DataSource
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

        string searchText;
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

        public IEnumerable<ISortExpression> SortExpressions
        {
            get
            {
                yield return new SortExpression<RoomBed, string>("Name", x => x.Name, ListSortDirection.Ascending);
                // Sorts by the name of the bed's Description object rather than by a string held
                // on the bed itself.
                yield return new SortExpression<RoomBed, string>("Description", x => x.Description.Name, ListSortDirection.Ascending);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            get
            {
                // Name is yielded first, so it becomes the default sort; each call re-runs the
                // iterator and creates new SortExpression objects.
                return SortExpressions.FirstOrDefault();
            }
        }

        public IEnumerable<FilterExpression<RoomBed>> FilterExpressions
        {
            get
            {
                yield return null;
            }
        }

        public int PageSize { get; set; }

        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }
        public DelegateCommand DoubleClickCommand { get; private set; }
        public DelegateCommand AddRoomBedCommand { get; private set; }
        public DelegateCommand AddBulkRoomBedsCommand { get; private set; }
        public DelegateCommand EditRoomBedCommand { get; private set; }

        public RoombedConfigurationViewModel()
        {
            PageSize = 20;
            // "~all" is the search token for an unfiltered query, used here at start and later
            // whenever the typed text is blank.
            SearchText = "~all";

            DelayedTextChangeCommand = new DelegateCommand<string>(OnDelayedTextChanged);
            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            AddRoomBedCommand = new DelegateCommand(OnAddRoomBed);
            EditRoomBedCommand = new DelegateCommand(OnEditRoomBed);
            AddBulkRoomBedsCommand = new DelegateCommand(OnAddBulkRoomBeds);

            CanEditRoomBed = false;
            CanAddRoomBed = false;
        }

        void OnDelayedTextChanged(string text)
        {
            // Blank or whitespace text becomes "~all"; otherwise it is trimmed and upper-cased, so
            // "  bed 4 " becomes "BED 4".
            SearchText = string.IsNullOrWhiteSpace(text) ? "~all" : text.Trim().ToUpper();
            // The encoded value is stored back into SearchText, so the event handlers below reuse
            // the already encoded form when they refresh.
            SearchText = Infrastructure.Util.DataEncoder.EncodeParameter(SearchText);
            DataSource.Refresh(SearchText);
        }

        void OnDoubleClick()
        {
            OnEditRoomBed();
        }

        void OnAddRoomBed()
        {
            // The commands have no CanExecute predicate, so the permission check is repeated here.
            if (!CanAddRoomBed) return;

            var query = new UriQuery();
            WorkspaceService.OpenApplicationUseCase("RoombedConfigurationEditView", query, result => { });
        }

        void OnAddBulkRoomBeds()
        {
            if (!CanAddRoomBed) return;

            // The bulk flag travels as the string form of true ("True"), which the edit view
            // receives as a query parameter.
            var query = new UriQuery { { "BulkRoomBeds", true.ToString() } };
            WorkspaceService.OpenApplicationUseCase("RoombedConfigurationEditView", query, result => { });
        }

        void OnEditRoomBed()
        {
            if (SelectedRoombed == null || !CanEditRoomBed) return;

            // The selected bed's ID tells the edit view which record to load; the result callback
            // is empty.
            var query = new UriQuery { { "RoomBedId", SelectedRoombed.ID.ToString() } };
            WorkspaceService.OpenApplicationUseCase("RoombedConfigurationEditView", query, result => { });
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // These subscriptions are made on every navigation to this view, whereas the division
            // subscription is made once in Initialize.
            EventAggregator.Subscribe<RoombedConfigurationChangedEvent>(OnRoombedConfigurationChanged);
            EventAggregator.Subscribe<RoombedActivationChangedEvent>(OnRoombedActivationChanged);
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for any navigation request to the
            // view, whatever its parameters.
            return true;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Rows with a null Name are filtered out; the query starts scoped to the current
            // division with the default sort and the current SearchText.
            DataSource = new DataGridCollectionView<RoomBed>("RoomBed/Search", AppContext.CurrentDivision.ID, null, PageSize, x => x.Name != null, DefaultSortExpression, SearchText);
            // The add permission is read only here, so a later change is not picked up until
            // Initialize runs again.
            CanAddRoomBed = ActionCatalog.CanExecute("CanEditWardConfigurationAction");

            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
        }

        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Reloads the grid for the newly selected division.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        public void OnRoombedConfigurationChanged(RoombedConfigurationChangedEvent arg)
        {
            // Keeping the current page index means a reload after a bed changes leaves the user on
            // the page they were viewing rather than jumping to the first.
            var pageIndex = DataSource.PageIndex;
            DataSource.Refresh(pageIndex, string.IsNullOrWhiteSpace(SearchText) ? "~all" : SearchText);
        }

        public void OnRoombedActivationChanged(RoombedActivationChangedEvent arg)
        {
            var pageIndex = DataSource.PageIndex;
            // Same reload as for configuration changes: same page, with "~all" used when the
            // search text is blank.
            DataSource.Refresh(pageIndex, string.IsNullOrWhiteSpace(SearchText) ? "~all" : SearchText);
        }
    }
}
