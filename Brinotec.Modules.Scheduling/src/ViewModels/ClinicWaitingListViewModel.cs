/*
 * Keeps a paged view of one clinic's waiting-list entries whose recall date falls in the month of
 * DelimitingDateTime. It also wraps each loaded page as schedule-view appointments so the entries
 * can be shown and edited beside the schedule. Nothing is loaded until QueryWaitingListCommand
 * supplies a clinic id; after that, changing DelimitingDateTime queries again. QueryWaitingList
 * builds a new DataSource and wires its load and page handlers, which fill
 * ClinicWaitingListAppointments. Initialize must run before event-driven refreshes happen; the add
 * and drag events, and successful removals, call DataSource.Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FluentDateTime;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Model;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Brinotec.Modules.Scheduling.Views;
using Telerik.Windows.Controls.ScheduleView;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    public class ClinicWaitingListViewModel : ScheduleViewModelBase
    {
        private ClinicWaitingList selectedWaitingListItem;
        private DateTime delimitingDateTime;
        /// <summary>
        /// Stays null until QueryWaitingListCommand receives a non-blank id; it gates re-querying,
        /// event filtering and the resource lookup in ConvertToClinicWaitingListAppointment.
        /// </summary>
        private string selectedClinicId;
        private PagerDisplayModes pagerDisplayMode;
        private int pagerPageIndex;
        private List<ScheduleViewAppointment> clinicWaitingListAppointments;
        private DataGridCollectionView<ClinicWaitingList> dataSource;

        public InteractionRequest<Confirmation> ConfirmationRequest { get; set; }
        public InteractionRequest<Confirmation> ErrorNotificationRequest { get; set; }

        public ClinicWaitingListViewModel()
        {
            AddToWaitingListCommand = new DelegateCommand(ExecuteAddToWaitingListCommand, CanExecuteAddToWaitingListCommand);
            EditWaitingListItemCommand = new DelegateCommand<object>(ExecuteEditWaitingListItemCommand, CanExecuteEditWaitingListItemCommand);
            RemoveWaitingListItemCommand = new DelegateCommand<object>(ExecuteRemoveWaitingListItemCommand, CanExecuteRemoveWaitingListItemCommand);
            CanPrintWaitingListForCommand = new DelegateCommand<object>(ExecuteCanPrintWaitingListForCommand, CanExecuteCanPrintWaitingListForCommand);
            PrintWaitingListForCommand = new DelegateCommand<RadRoutedEventArgs>(ExecutePrintWaitingListForCommand);
            QueryWaitingListCommand = new DelegateCommand<string>(ExecuteQueryWaitingListCommand);
            CanSortByCommand = new DelegateCommand(ExecuteCanSortByCommand, CanExecuteCanSortByCommand);
            SortByCommand = new DelegateCommand<RadRoutedEventArgs>(ExecuteSortByCommand, CanExecuteSortByCommand);
            ConfirmationRequest = new InteractionRequest<Confirmation>();

            // No clinic is selected yet, so this setter only stores the month start and raises the
            // notification without querying.
            DelimitingDateTime = DateTime.Today.FirstDayOfMonth();
            PagerDisplayMode = PagerDisplayModes.Previous | PagerDisplayModes.Next | PagerDisplayModes.Text;
            // The pager index is read only in DataSourcePageChanged, where index 0 means the first
            // page.
            PagerPageIndex = -1;

        }

        public ClinicWaitingList SelectedWaitingListItem 
        { 
            get
            {
                return selectedWaitingListItem;
            }

            set
            {
                // A null value is ignored, so a binding cannot clear the selection; the last
                // non-null item stays selected.
                if (value != null)
                {
                    selectedWaitingListItem = value;
                    RaisePropertyChanged(() => SelectedWaitingListItem);
                }
            }
        }

        public DateTime DelimitingDateTime
        {
            get
            {
                return delimitingDateTime;
            }
            set
            {
                // Any different value re-queries, not just a different month: moving from 1 March
                // to 15 March builds a new DataSource even though the range stays 1–31 March.
                if (delimitingDateTime != value)
                {
                    delimitingDateTime = value;
                    RaisePropertyChanged(() => DelimitingDateTime);
                    if (!string.IsNullOrWhiteSpace(selectedClinicId))
                    {
                        QueryWaitingList(selectedClinicId);
                    }
                }
            }
        }

        public PagerDisplayModes PagerDisplayMode
        {
            get { return pagerDisplayMode; }
            set
            {
                pagerDisplayMode = value;
                RaisePropertyChanged(() => PagerDisplayMode);
            }
        }

        public int PagerPageIndex
        {
            get { return pagerPageIndex; }
            // Raises no PropertyChanged, so bindings are not told when code writes this value.
            set { pagerPageIndex = value; }
        }

        public List<ScheduleViewAppointment> ClinicWaitingListAppointments
        {
            get { return clinicWaitingListAppointments; }
            set
            {
                clinicWaitingListAppointments = value;
                RaisePropertyChanged(() => ClinicWaitingListAppointments);
            }
        }

        public DataGridCollectionView<ClinicWaitingList> DataSource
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

        #region Commands

        public ICommand QueryWaitingListCommand { get; set; }
        public ICommand AddToWaitingListCommand { get; set; }
        public ICommand EditWaitingListItemCommand { get; set; }
        public ICommand RemoveWaitingListItemCommand { get; set; }
        public ICommand CanPrintWaitingListForCommand { get; set; }
        public ICommand PrintWaitingListForCommand { get; set; }
        public ICommand CanSortByCommand { get; set; }
        public ICommand SortByCommand { get; set; }

        private void ExecuteQueryWaitingListCommand(string clinicId)
        {
            // A blank id leaves the previous clinic and its DataSource in place.
            if (string.IsNullOrWhiteSpace(clinicId))
            {
                // WaitingList will be reset when navigating to another tab
                // this would cause the clinicId to be set again
                return;
            }
            selectedClinicId = clinicId;
            QueryWaitingList(selectedClinicId);
        }

        private static bool CanExecuteAddToWaitingListCommand()
        {
            return true;
        }

        private void ExecuteAddToWaitingListCommand()
        {
            PopupUseCaseService.OpenChildUseCase<AddToWaitingListView>("AddToWaitingListView");
        }

        private static bool CanExecuteEditWaitingListItemCommand(object item)
        {
            // Only appointment wrappers built by ConvertToClinicWaitingListAppointment enable
            // editing; the popup receives the wrapped ClinicWaitingList, not the appointment.
            return item is ScheduleViewAppointment;
        }

        private void ExecuteEditWaitingListItemCommand(object item)
        {
            var appointment = item as ScheduleViewAppointment;
            if (appointment == null)
            {
                return;
            }

            var parent = appointment.ClinicWaitingList;
            PopupUseCaseService.OpenChildUseCase<EditWaitingListItemView>("EditWaitingListItemView", parent);
        }

        private static bool CanExecuteRemoveWaitingListItemCommand(object item)
        {
            return item is ScheduleViewAppointment;
        }

        private void ExecuteRemoveWaitingListItemCommand(object item)
        {
            // The pattern match both checks the type and binds parent for the confirmation text
            // and the removal callback.
            if (!(item is ScheduleViewAppointment parent))
            {
                return;
            }
            var confirmation = new Confirmation
            {
                Title = "Confirm remove from waiting list",
                Content = string.Format(ConfirmationStrings.RemoveFromWaitingList, parent.ClinicWaitingList.Patient.DisplayName)
            };

            // The removal request is sent only from the callback, and only when the user confirmed
            // the dialog.
            ConfirmationRequest.Raise(
                confirmation,
                c =>
                {
                    if (c.Confirmed)
                    {
                        // The entry is removed with a fixed resolution id rather than one chosen
                        // by the user.
                        RemovePatientFromWaitingList(parent.ClinicWaitingList, "6");
                    }
                });
        }

        private bool CanExecuteCanPrintWaitingListForCommand(object selectedItem)
        {
            // Enabled only when State.Resources has at least one entry; executing it does nothing,
            // so its effect is this enable state.
            return State.Resources.Count > 0;
        }

        private static void ExecuteCanPrintWaitingListForCommand(object selectedItem)
        {
            /* Left blank intentionally */
        }

        private void ExecutePrintWaitingListForCommand(RadRoutedEventArgs e)
        {
            var fallbackOrigin = e.OriginalSource as RadMenuItem;
            if (fallbackOrigin == null)
            {
                return;
            }
            // The clicked menu item's Header is expected to carry the resource; if it does not,
            // nothing is printed. The report is keyed by the resource's hospital location ID.
            var selectedResource = fallbackOrigin.Header as Models.SchedulingResourceAccess;
            var printLetters = new PrintLetters(PopupUseCaseService);
            if (selectedResource != null)
            {
                printLetters.ShowWaitingListReport(selectedResource.Resource.HospitalLocation.ID);
            }
        }

        private bool CanExecuteCanSortByCommand()
        {
            // Sorting is offered only when there are at least two items, since a single item
            // cannot be reordered.
            return DataSource != null && DataSource.Count > 1;
        }

        private static void ExecuteCanSortByCommand()
        {
            /* Left blank intentionally */
        }

        private bool CanExecuteSortByCommand(RadRoutedEventArgs e)
        {
            return DataSource != null && DataSource.Count > 1;
        }

        private void ExecuteSortByCommand(RadRoutedEventArgs e)
        {
            var fallbackOrigin = e.OriginalSource as RadMenuItem;
            if (fallbackOrigin == null)
            {
                return;
            }

            // The menu item's Header carries the chosen sort expression, normally one of
            // SortExpressions; it is passed to the DataSource as it stands.
            var selectedSortExp = fallbackOrigin.Header as ISortExpression;

            DataSource.Sort(selectedSortExp);
        }

        #endregion
      
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Both handlers run on the UI thread. Passing false for keepSubscriberReferenceAlive
            // makes Prism hold only a weak reference, so the subscriptions do not keep this view
            // model alive. Each handler is called only when its predicate returns true.
            EventAggregator.Subscribe<WaitingListItemAddedEvent>(
                OnWaitingListItemAdded, ThreadOption.UIThread, false, CanRefreshWaitingListPredicate);

            EventAggregator.Subscribe<WaitingListItemDragSuccessfulEvent>(
                OnWaitingListItemSuccessfullyDragged,
                ThreadOption.UIThread,
                false,
                WaitingListItemIdentityPredicate);
        }


        public bool CanRefreshWaitingListPredicate(WaitingListItemAddedEvent eventArgs)
        {
            // Ignores add events while the waiting list is closed; OnWaitingListItemAdded then
            // also checks the clinic.
            return State.IsWaitingListOpen;
        }

        public bool WaitingListItemIdentityPredicate(WaitingListItemDragSuccessfulEvent eventArgs)
        {
            // Drag events are delivered only for the clinic currently shown, so
            // OnWaitingListItemSuccessfullyDragged can refresh without its own check.
            return eventArgs.ClinicId == selectedClinicId;
        }

        public void OnWaitingListItemAdded(WaitingListItemAddedEvent args)
        {
            // Only adds to the currently shown clinic cause a reload.
            if (selectedClinicId == args.ClinicId)
            {
                DataSource.Refresh();
            }
        }

        public void OnWaitingListItemSuccessfullyDragged(WaitingListItemDragSuccessfulEvent eventArgs)
        {
            DataSource.Refresh();
        }

        private void RemovePatientFromWaitingList(ClinicWaitingList item, string resolutionId)
        {
            // The busy flag stays set until the message sequence completes.
            IsBusy = true;
            var message = new RemovePatientFromWaitingList
            {
                WaitListItemId = item.ID,
                ResolutionId = resolutionId
            };

            MessageService.Execute(message).Subscribe(x =>
            {
                // Only the first response in each batch is examined, and only a success reloads
                // the list.
                if (x[0].ResponseType == ResponseType.Success)
                {
                    DataSource.Refresh();
                }
            }, () =>
            {
                // The completion callback clears the busy flag.
                IsBusy = false;
            });
        }

        private void QueryWaitingList(string clinicId)
        {
            // A DelimitingDateTime of 1 March 00:00 gives a start of 1 March 00:00 and an end at
            // the close of 31 March, so a recall date at exactly midnight on the first day falls
            // inside the range.
            var start = DelimitingDateTime.Date;
            var end = DelimitingDateTime.LastDayOfMonth().EndOfDay();
            // Each query replaces the whole view rather than filtering the old one. Entries with a
            // DateRemovedFromList are excluded, and the remaining entries start in
            // DefaultSortExpression order (recall date ascending).
            DataSource = new DataGridCollectionView<ClinicWaitingList>(
                "ClinicWaitingList",
                AppContext.CurrentDivision.ID,
                null,
                5,
                x => x.DateRemovedFromList == null && (x.RecallDate >= start && x.RecallDate <= end),
                DefaultSortExpression,
                clinicId);
            // The handlers are attached to the new view after it is created.
            DataSource.ItemLoaded += DataSourceItemLoaded;
            DataSource.DataLoaded += DataSourceDataLoaded;
            DataSource.PageChanged += DataSourcePageChanged;
        }

        private void DataSourcePageChanged(object sender, EventArgs e)
        {
            // The sender is the view itself, and enumerating it yields the items of the current
            // page.
            var waitingList = ((IEnumerable)sender).Cast<ClinicWaitingList>().ToList();
            // A page with fewer than 5 items is taken to be the last one. For example, 3 items on
            // page 0 shows only the text, while 3 items on page 2 shows only Previous; a full page
            // shows Previous, Next and text.
            if (waitingList.Count < 5)
            {
                if (PagerPageIndex == 0)
                {
                    PagerDisplayMode = PagerDisplayModes.Text;
                }
                else
                {
                    PagerDisplayMode = PagerDisplayModes.Previous;
                }
            }
            else
            {
                PagerDisplayMode = PagerDisplayModes.Previous | PagerDisplayModes.Next | PagerDisplayModes.Text;
            }
            // The appointment wrappers are rebuilt for every page change so they match the visible
            // page.
            ClinicWaitingListAppointments = ConvertToClinicWaitingListAppointment(waitingList);
        }

        private void DataSourceItemLoaded(object sender, ItemLoadedEventArgs e)
        {
            var item = (ClinicWaitingList)e.Item;
            // Picks the patient's health record number whose facility id equals the current
            // division ID in string form; a patient with no such number keeps the HRN it already
            // had.
            var facilityIdNumber = item.Patient.HealthRecordNumbers
                .FirstOrDefault(h => h.Facility.Id.Equals(AppContext.CurrentDivision.ID.ToString()));
            if (facilityIdNumber != null)
            {
                item.Patient.SetHRN(facilityIdNumber);
            }
        }

        private void DataSourceDataLoaded(object sender, DataLoadedEventArgs e)
        {
            // Anything other than a List<ClinicWaitingList> becomes null here before conversion.
            var waitingList = e.NewItems as List<ClinicWaitingList>;
            ClinicWaitingListAppointments = ConvertToClinicWaitingListAppointment(waitingList);
        }

        private List<ScheduleViewAppointment> ConvertToClinicWaitingListAppointment(List<ClinicWaitingList> waitingList)
        {
            // The selected clinic's resource supplies the slot length. If the clinic is not among
            // State.Resources, the method returns null and ClinicWaitingListAppointments is
            // cleared.
            SchedulingResourceAccess clinicResource = State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == selectedClinicId);
            if (clinicResource != null)
            {
                long timeScale = clinicResource.Resource.TimeScale;

                // Each entry becomes a placeholder appointment at 01:00 today lasting one
                // time-scale slot. With a TimeScale of 15 it runs 01:00–01:15, and the entry
                // itself is kept in ClinicWaitingList.
                return waitingList.Select(item => new ScheduleViewAppointment()
                    {
                        Start = DateTime.Today.AddHours(1),
                        End = DateTime.Today.AddHours(1).AddMinutes(timeScale),
                        Subject = "New appointment",
                        ClinicWaitingList = item,
                    }).ToList();
            }
            return null;
        }

        /// <summary>
        /// Each read returns a new collection of newly created expressions, because the iterator
        /// below yields fresh instances on every enumeration.
        /// </summary>
        public ObservableCollection<ISortExpression> SortExpressions => new ObservableCollection<ISortExpression>(sortExpressions);

        IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<ClinicWaitingList, DateTime>("Recall Date", x => x.RecallDate, ListSortDirection.Ascending);
                yield return new SortExpression<ClinicWaitingList, string>("Patient", x => x.Patient.ActualName, ListSortDirection.Ascending);
                yield return new SortExpression<ClinicWaitingList, string>("Priority", x => x.Priority.Id, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// The first expression is recall date ascending. Because it is rebuilt on each access, two
        /// reads return different instances, so code comparing it by reference will not find a
        /// match.
        /// </summary>
        public ISortExpression DefaultSortExpression => SortExpressions.First();
    }
}
