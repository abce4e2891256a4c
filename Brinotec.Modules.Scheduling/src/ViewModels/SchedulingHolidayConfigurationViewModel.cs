/*
 * Drives a paged, searchable holiday list for the current division and the popups that add, edit
 * and delete entries. The constructor fixes today and the next four years, wires the commands and
 * sets a pre-load strategy whose load command builds or refreshes the grid's data source. Search
 * text, selection and the year filters feed that data source, and selection gates editing.
 * Initialize must run before saved changes are seen: it subscribes to the holiday-changed event,
 * which the delete path also publishes, so each successful change reloads the grid with a cache
 * refresh.
 */
namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Collections.ObjectModel;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Regions;

    using Client.Infrastructure;
    using Client.Infrastructure.Controls.ListBoxEx;
    using Client.Infrastructure.Extensions;
    using Client.Infrastructure.ViewModel;
    using Client.Infrastructure.Events;
    using Client.Infrastructure.Services;

    using Brinotec.Modules.Scheduling.Messages;

    using Views;
    using Models;
    using Events;
    using Common.Messages;
    using ICommand = System.Windows.Input.ICommand;


    /// <summary>
    /// The NonShared policy gives each import its own instance, so selection, search text and data
    /// source are never shared between views.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SchedulingHolidayConfigurationViewModel : TableMaintenanceItemViewModel
    {
        /// <summary>
        /// Holds the raw text for the search; it starts as the current year and is later
        /// uppercased, trimmed or replaced by a literal.
        /// </summary>
        private string searchText;
        private Holiday selectedHoliday;
        private DataGridCollectionView<Holiday> dataSource;
        private bool canEditHoliday;
        private bool canAddFederalHoliday;
        /// <summary>
        /// These five dates are captured once at construction, so the year filter entries stay
        /// fixed for this instance's lifetime even if it outlives a year change.
        /// </summary>
        readonly DateTime current;
        readonly DateTime currentPlusOne;
        readonly DateTime currentPlusTwo;
        readonly DateTime currentPlusThree;
        readonly DateTime currentPlusFour;

        [Import]
        public PopupUseCaseService PopupUseCaseService { get; set; }
        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }

        /// <summary>
        /// Sets state before any load runs, because the pre-load strategy and bindings read
        /// PageSize, SearchText and the commands.
        /// </summary>
        public SchedulingHolidayConfigurationViewModel()
        {
            current = DateTime.Today;
            currentPlusOne = current.AddYears(1);
            currentPlusTwo = current.AddYears(2);
            currentPlusThree = current.AddYears(3);
            currentPlusFour = current.AddYears(4);
            // Editing starts disabled and only becomes possible once a row is selected through
            // SelectedHoliday.
            CanAddFederalHoliday = true;
            CanEditHoliday = false;

            DoubleClickCommand = new DelegateCommand(OnDoubleClick);
            AddHolidayCommand = new DelegateCommand(OnAddHoliday);
            AddFederalHolidayCommand = new DelegateCommand(OnAddFederalHoliday);
            EditFederalHolidayCommand = new DelegateCommand(OnEditHolidays);
            DeleteFederalHolidayCommand = new DelegateCommand(OnDeleteHoliday);
            DelayedTextChangeCommand = new DelegateCommand<string>(OnDelayedTextChangeCommand);

            // Seventeen rows per page are requested from the server search when the data source is
            // built.
            PageSize = 17;
            // The first load is filtered to the current year's text, not to every holiday.
            SearchText = DateTime.Now.Year.ToString();

            DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);

            // PreLoad asks the base class to run DataLoadCommand up front rather than waiting for
            // the grid to request data.
            LoadStrategy = new DataLoadStrategy
            {
                InitializeOption = DataInitializeOptions.PreLoad,
                DataLoadCommand = DataLoadCommand,
            };

            ConfirmationRequest = new InteractionRequest<Confirmation>();
        }

        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }

        #region Double-Click / Edit

        public DelegateCommand DoubleClickCommand { get; private set; }

        /// <summary>
        /// Double-click and the edit command share one path, so the same selection and permission
        /// checks apply to both.
        /// </summary>
        private void OnDoubleClick()
        {
            OnEditHolidays();
        }

        #endregion

        #region Edit/Update Federal Holiday Command

        public ICommand EditFederalHolidayCommand { get; private set; }

        private void OnEditHolidays()
        {
            // Both checks matter: the selection can be null, and CanEditHoliday can be set apart
            // from the selection.
            if (SelectedHoliday == null || !CanEditHoliday)
                return;

            // The selected holiday's ID is passed so the edit popup opens on that record; the add
            // path below passes none.
            PopupUseCaseService.OpenChildUseCase<SchedulingHolidayEditView>("SchedulingHolidayEditView", selectedHoliday.ID);
        }

        #endregion

        #region Add Holiday Command

        public ICommand AddHolidayCommand { get; private set; }

        private void OnAddHoliday()
        {
            // The same edit view opens without an ID, which is what separates adding from editing
            // here.
            PopupUseCaseService.OpenChildUseCase<SchedulingHolidayEditView>("SchedulingHolidayEditView");
        }
        #endregion

        #region Add Federal Holiday Command

        public ICommand AddFederalHolidayCommand { get; private set; }

        private void OnAddFederalHoliday()
        {
            PopupUseCaseService.OpenChildUseCase<SchedulingFederalHolidayEditView>("SchedulingFederalHolidayEditView");
        }

        #endregion

        /// <summary>
        /// Replaced with a fresh list on each confirmed delete, so only the latest batch is ever
        /// held.
        /// </summary>
        List<IMessage> Messages { get; set; }

        #region Delete Holiday Command

        public ICommand DeleteFederalHolidayCommand { get; private set; }

        private void OnDeleteHoliday()
        {
            // Nothing is sent unless the user confirms in the dialog; a cancel leaves state
            // untouched.
            ConfirmationRequest.Raise(
                new Confirmation() { Title = "Confirm Delete", Content = "Are you sure you want to Delete this Holiday." }
                , conf =>
                {
                    if (conf.Confirmed)
                    {
                        // The batch holds exactly one RemoveHoliday message, which is why the
                        // response is read from index 0 below.
                        Messages = new List<IMessage>();

                        Messages.Add(new RemoveHoliday
                        {
                            HolidayId = this.selectedHoliday.ID
                        });

                        // IsBusy is cleared in both the response and the error callbacks, so a
                        // failed call does not leave the view stuck busy.
                        IsBusy = true;

                        MessageService.Execute(Messages.ToArray()).Subscribe(
                            res => 
                            {
                                IsBusy = false;

                                // On success the changed event is published, which reaches
                                // OnSchedulingHolidayChanged and reloads the grid with a cache
                                // refresh.
                                if (res[0].ResponseType == ResponseType.Success)
                                {
                                    EventAggregator.Publish(new SchedulingHolidayChangedEvent());

                                    // UI work is marshalled onto the dispatcher because the
                                    // subscription callback may run off the UI thread.
                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        PopupUseCaseService.CloseChildUseCase(this);
                                    });
                                }
                                else 
                                {
                                    // The response code is copied into a local so the dispatcher
                                    // lambda shows it as part of the error text, for example
                                    // "(42)" for code 42.
                                    var x = res[0].ResponseCode;

                                     Deployment.Current.Dispatcher.BeginInvoke(() =>
                                     {
                                         WorkspaceService.ShowError("Delete Holiday", "The holiday could not be deleted. (" + x + ")");
                                     });
                                }
                            },
                            ex => IsBusy = false);      
                    }
                }
                );
        }

        #endregion

        #region Search Holidays

        private void OnDelayedTextChangeCommand(string text)
        {
            // Blank or whitespace input becomes the literal "~all"; other text is trimmed and
            // uppercased, so " new " is sent as "NEW".
            SearchText = string.IsNullOrWhiteSpace(text) ? "~all" : text.Trim().ToUpper();
            // An empty parameter set is passed, so this reload has no completion callback and no
            // cache-refresh flag.
            DataLoadCommand.Execute(new DataLoadParameters());
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // The first load builds the data source and later loads only refresh it, so the grid
            // keeps one collection view across searches.
            if (DataSource == null)
            {
                // Runs on the dispatcher so the filter notification and the DataSource assignment
                // happen on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RaisePropertyChanged(() => this.FilterExpressions);

                    // The server search is scoped to the current division and uses the page size,
                    // the Date sort and the current search text.
                    DataSource = new DataGridCollectionView<Holiday>("FederalHolidays/Search",
                                 AppContext.CurrentDivision.ID, null, PageSize,
                                 null, DefaultSortExpression, searchText);
                          
                        
                    // The completion callback only runs on this first-build path; refreshes below
                    // never call it.
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }
                });
            }
            else if (!DataSource.IsBusy)
            {
                // Refreshing at the current page index keeps the user's page while applying new
                // search text; if the source is busy, the request is dropped.
                var pageIndex = DataSource.PageIndex;
                DataSource.Refresh(pageIndex, searchText);
            }
        }

        #endregion

        #region Properties

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                RaisePropertyChanged(() => SearchText);
            }
        }

        public Holiday SelectedHoliday
        {
            get { return selectedHoliday; }
            set
            {
                selectedHoliday = value;
                RaisePropertyChanged(() => SelectedHoliday);
                // Selecting a row enables editing and clearing the selection disables it, keeping
                // the edit guard in step with the grid.
                CanEditHoliday = value != null;
            }
        }

        /// <summary>
        /// Holiday collection
        /// </summary>
        public DataGridCollectionView<Holiday> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public bool CanEditHoliday
        {
            get { return canEditHoliday; }
            set
            {
                canEditHoliday = value;
                RaisePropertyChanged(() => CanEditHoliday);
            }
        }

        public bool CanAddFederalHoliday
        {
            get { return canAddFederalHoliday; }
            set
            {
                canAddFederalHoliday = value;
                RaisePropertyChanged(() => CanAddFederalHoliday);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists",
            Justification = "Part of collection property")]
        public ObservableCollection<FilterExpression<Holiday>> FilterExpressions
        {
            // A new collection is built on each get, so binding targets receive fresh filter
            // objects whenever the property is read.
            get { return new ObservableCollection<FilterExpression<Holiday>>(filterExpressions); }
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists",
            Justification = "Part of collection property")]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "Observable collections used for data bound controls")]
        public ObservableCollection<ISortExpression> SortExpressions
        {
            // Like FilterExpressions, each read yields a new collection, so items are not shared
            // between reads.
            get { return new ObservableCollection<ISortExpression>(sortExpressions); }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
            MessageId = "Brinotec.Modules.Scheduling.ViewModels.SchedulingHolidayConfigurationViewModel.sortExpressions.get_SortExpressions()", Justification = "jdoe")]
        private IEnumerable<ISortExpression> sortExpressions
        {
            // Order matters: the first sort yielded (Date ascending) becomes
            // DefaultSortExpression, and Name ascending is the second option.
            get
            {
                //Primary Sort
                yield return new SortExpression<Holiday, DateTime>("Date", x => x.DateTime, ListSortDirection.Ascending);
                yield return new SortExpression<Holiday, String>("Name", x => x.Name, ListSortDirection.Ascending);
            }
        }

        [SuppressMessage("Microsoft.Security", "CA 2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "Part of collection property")]
        public ISortExpression DefaultSortExpression
        {
            // Resolves to the Date ascending sort, because it is yielded first.
            get { return SortExpressions.FirstOrDefault(); }
        }

        private IEnumerable<FilterExpression<Holiday>> filterExpressions
        {
            get
            {
                // Yields one "Year" group whose single-select children match one calendar year
                // each; if today falls in year Y, the entries are Y through Y+4, each testing the
                // holiday's DateTime.Year.
                yield return
                    new FilterExpression<Holiday>("Year", null, FilterMode.Single)
                        .Add(new FilterExpression<Holiday>(current.Year.ToString(),
                            x => x.DateTime.Year == current.Year, FilterMode.Single))
                        .Add(new FilterExpression<Holiday>(currentPlusOne.Year.ToString(),
                            x => x.DateTime.Year == currentPlusOne.Year, FilterMode.Single))
                        .Add(new FilterExpression<Holiday>(currentPlusTwo.Year.ToString(),
                            x => x.DateTime.Year == currentPlusTwo.Year, FilterMode.Single))
                        .Add(new FilterExpression<Holiday>(currentPlusThree.Year.ToString(),
                            x => x.DateTime.Year == currentPlusThree.Year, FilterMode.Single))
                        .Add(new FilterExpression<Holiday>(currentPlusFour.Year.ToString(),
                            x => x.DateTime.Year == currentPlusFour.Year, FilterMode.Single));
            }
        }

        #endregion

        #region Event Handlers

        public override void Initialize(NavigationContext navigationContext)
        {
            // Without this subscription, changes saved in the add and edit popups or by delete
            // would not reload the list.
            EventAggregator.Subscribe<SchedulingHolidayChangedEvent>(OnSchedulingHolidayChanged);
        }

        public void OnSchedulingHolidayChanged(SchedulingHolidayChangedEvent args)
        {
            // RefreshCache is set so a reload after a change is marked as needing fresh data,
            // unlike plain search reloads.
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so navigation reuses this instance rather than creating a new one.
            return true;
        }

        public override void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Reloads the existing data source for the newly selected division, relying on
            // DataSource having been built by the first load.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        #endregion

    }
}
