/*
 * Lists scheduling clinics in a paged, sortable grid and opens the use cases for adding, editing,
 * synchronizing and setting availability on them. Loading goes through a DataLoadStrategy whose
 * command calls ExecuteLoadCommand. The first call builds the DataGridCollectionView on the UI
 * dispatcher. Later calls refresh the current page. The searchText field is shared by the search
 * command and every load, so a typed filter is kept across reloads and configuration-change
 * refreshes. Changing the selection sets CanEditHospitalLocation and re-queries both edit
 * commands. Initialize subscribes to division and clinic-configuration events and reads the add
 * permission.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Controls.ListBoxEx;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Views;

#endregion

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    public class SchedulingConfigurationViewModel : DataAwareViewModel
    {
        #region Constant

        /// <summary>
        /// Sent as the search value whenever the box is empty or whitespace, and used as the
        /// starting value before anything is typed.
        /// </summary>
        private const string SearchTextAll = "~all";

        #endregion

        #region Fields
        /// <summary>
        /// Holds the trimmed, upper-cased and encoded search text that each later load or page
        /// refresh passes to the grid.
        /// </summary>
        private string searchText;
        private SchedulingClinic selectedHospitalLocation;
        private DataGridCollectionView<SchedulingClinic> dataSource;
        private bool canEditHospitalLocation;
        private bool canAddHospitalLocation;

        #endregion

        #region Properties

        [Import]
        public PopupUseCaseService PopupUseCaseService { set; get; }

        #endregion
        
        #region Constructor

        public SchedulingConfigurationViewModel()
        {
            // Both flags stay false until Initialize reads the add permission and a selection
            // turns editing on.
            this.CanAddHospitalLocation = false;
            this.CanEditHospitalLocation = false;

            this.DoubleClickCommand = new DelegateCommand(this.OnDoubleClick);
            this.AddHospitalLocationCommand = new DelegateCommand(this.OnAddHospitalLocation);
            // The two edit commands carry CanExecute predicates; the SelectedHospitalLocation
            // setter re-raises CanExecuteChanged so bound controls enable and disable with the
            // selection.
            this.EditHospitalLocationCommand = new DelegateCommand(this.OnEditHospitalLocation, this.CanExecuteEditHospitalLocation);
            this.EditAvailibilityCommand = new DelegateCommand(this.OnEditAvailibility, this.CanExecuteEditAvailibility);
            this.DelayedTextChangeCommand = new DelegateCommand<string>(this.OnDelayedTextChangeCommand);
            this.SynchronizeClinicsCommand = new DelegateCommand(this.OnSynchronizeClinicsCommand);
            
            this.searchText = SearchTextAll;
            this.DataLoadCommand = new DelegateCommand<DataLoadParameters>(ExecuteLoadCommand);
            // The strategy keeps a reference to DataLoadCommand, so its loads all end up in
            // ExecuteLoadCommand.
            this.LoadStrategy = new DataLoadStrategy()
                                    {
                                        InitializeOption = DataInitializeOptions.LoadAndRefresh,
                                        DataLoadCommand = this.DataLoadCommand
                                    };
                                
        }

        #endregion

        #region HospitalLocation Logic

        private bool CanExecuteEditHospitalLocation()
        {
            // Editing a location needs a selected clinic, the edit flag, and a clinic marked
            // Configurable.
            return SelectedHospitalLocation != null && this.CanEditHospitalLocation && SelectedHospitalLocation.Configurable;
        }

        private bool CanExecuteEditAvailibility()
        {
            // Availability editing is offered only for a clinic with exactly one resource, because
            // OnEditAvailibility sends only the first resource's ID; a clinic with two resources
            // leaves this command disabled.
            return SelectedHospitalLocation != null && this.CanEditHospitalLocation && SelectedHospitalLocation.Resources.Count == 1;
        }

        private void OnEditAvailibility()
        {
            var param = new UriQuery();

            param.Add("HospitalLocationId", SelectedHospitalLocation.ID);
            // The CanExecute check guarantees exactly one resource here, so FirstOrDefault yields
            // that resource.
            param.Add("ResourceId", SelectedHospitalLocation.Resources.FirstOrDefault().ID.ToString());

            // The result callback is empty; nothing is refreshed when the availability view
            // closes.
            this.WorkspaceService.OpenApplicationUseCase("AvailabilityConfigurationView", param, result => { });
        }
        public SchedulingClinic SelectedHospitalLocation
        {
            get { return selectedHospitalLocation; }
            set
            {
                selectedHospitalLocation = value;
                RaisePropertyChanged(() => SelectedHospitalLocation);
                // The flag is set before the commands are re-queried because both predicates read
                // it.
                CanEditHospitalLocation = value != null;
                this.EditHospitalLocationCommand.RaiseCanExecuteChanged();
                this.EditAvailibilityCommand.RaiseCanExecuteChanged();
            }
        }

        public DataGridCollectionView<SchedulingClinic> DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RaisePropertyChanged(() => DataSource);
            }
        }

        public bool CanEditHospitalLocation
        {
            get { return canEditHospitalLocation; }
            set
            {
                canEditHospitalLocation = value;
                RaisePropertyChanged(() => CanEditHospitalLocation);
            }
        }

        public bool CanAddHospitalLocation
        {
            get { return canAddHospitalLocation; }
            set
            {
                canAddHospitalLocation = value;
                RaisePropertyChanged(() => CanAddHospitalLocation);
            }
        }

        #endregion HospitalLocation Logic

        #region Sort and Filter Members

        public ObservableCollection<ISortExpression> SortExpressions
        {
            // Each read builds a new collection from the sequence, so callers get their own copy.
            get { return new ObservableCollection<ISortExpression>(sortExpressions); }
        }

        public ObservableCollection<FilterExpression<SchedulingClinic>> FilterExpressions
        {
            get { return new ObservableCollection<FilterExpression<SchedulingClinic>>(filterExpressions); }
        }

        IEnumerable<ISortExpression> sortExpressions
        {
            get
            {
                yield return new SortExpression<SchedulingClinic, string>("Name", x => x.Name);
            }
        }

        public ISortExpression DefaultSortExpression
        {
            // The only sort expression, by Name, becomes the grid's initial sort when
            // ExecuteLoadCommand creates it.
            get { return this.SortExpressions.First(); }
        }

        IEnumerable<FilterExpression<SchedulingClinic>> filterExpressions
        {
            get
            {
                // The sequence yields a single null element, so FilterExpressions holds one null
                // entry.
                yield return null;
            }
        }
        #endregion

        #region ViewModel Overrides

        public override void Initialize(NavigationContext navigationContext)
        {
            this.EventAggregator.Subscribe<ClinicConfigurationChangedEvent>(OnClinicConfigurationChanged);

            this.EventAggregator.Subscribe<DivisionChangedEvent>(this.OnDivisionChanged);
            
            // The add permission is read once, here, and is not re-checked afterwards.
            CanAddHospitalLocation = this.ActionCatalog.CanExecute("CanAddClinic");
        }

        public void OnDivisionChanged(DivisionChangedEvent obj)
        {
            // Reloads the grid for the division that is now current.
            DataSource.Refresh(AppContext.CurrentDivision.ID);
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Navigation always reuses this instance instead of creating a new one.
            return true;
        }

        #endregion ViewModel Overrides

        #region Commands

        void OnDoubleClick()
        {
            // Availability takes precedence: a single-resource clinic opens availability,
            // otherwise a configurable clinic opens location editing, and otherwise the
            // double-click does nothing.
            if (CanExecuteEditAvailibility())
            {
                OnEditAvailibility();
            }
            else if (CanExecuteEditHospitalLocation())
            {
                this.OnEditHospitalLocation();
            }
        }

        void OnAddHospitalLocation()
        {
            this.PopupUseCaseService.OpenChildUseCase<CreateClinicView>("CreateClinicView");

        }

        void OnEditHospitalLocation()
        {
            var param = new UriQuery();
            param.Add("HospitalLocationId", this.SelectedHospitalLocation.ID);

            this.WorkspaceService.OpenApplicationUseCase("SchedulingConfigurationEditView", param, result => { });
        }


        private void OnDelayedTextChangeCommand(string text)
        {
            // For example, "  north " becomes "NORTH", while empty or whitespace input falls back
            // to SearchTextAll. Either value is then encoded before it is stored.
            searchText = string.IsNullOrWhiteSpace(text)
                     ? SearchTextAll 
                     : text.Trim().ToUpper();
            this.searchText = DataEncoder.EncodeParameter(this.searchText);

            // Storing the value in the field first lets later page reloads keep applying the same
            // filter.
            this.DataSource.Refresh(this.searchText);
           
        }

        private void OnSynchronizeClinicsCommand()
        {
            this.WorkspaceService.OpenApplicationUseCase("SynchronizeClinicsView", null, result => { });
        }
        #endregion

        #region IDataAware

        private void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            if (DataSource == null)
            {
                // Creation is queued on the UI dispatcher. OnCompleted runs inside the same
                // callback, so the caller is notified only after DataSource exists.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.DataSource = new DataGridCollectionView<SchedulingClinic>(
                    "SchedulingClinic/Search",
                    AppContext.CurrentDivision.ID, null, 20, null, this.DefaultSortExpression, searchText);

                    if (loadParams.OnCompleted != null)
                        loadParams.OnCompleted();

                });
            }
            else
            {
                
                // While the grid is already loading, this request is skipped rather than starting
                // an overlapping refresh.
                if (!DataSource.IsBusy)
                {
                    // Refreshes the page the user is on, with the stored search text, instead of
                    // jumping back to the first page.
                    var pageIndex = DataSource.PageIndex;
                    this.DataSource.Refresh(pageIndex, searchText );
                }
                
            }


        }

        #endregion

        #region Public Properties

        public DelegateCommand<string> DelayedTextChangeCommand { get; set; }
        public DelegateCommand DoubleClickCommand { get; private set; }
        public DelegateCommand AddHospitalLocationCommand { get; private set; }
        public DelegateCommand EditHospitalLocationCommand { get; private set; }
        public DelegateCommand EditAvailibilityCommand { get; private set; }
        public ICommand SynchronizeClinicsCommand { get; private set; }
        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        #endregion Public Properties


        #region EventHandlers

        public void OnClinicConfigurationChanged(ClinicConfigurationChangedEvent args)
        {
            // A configuration change reloads through the same path as the strategy's own loads, so
            // the current page and search filter are kept.
            this.DataLoadCommand.Execute(new DataLoadParameters()
            {
                RefreshCache = true
            });
        }

        #endregion

    }
}
