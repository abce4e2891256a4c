using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using NavigationContext = Microsoft.Practices.Prism.Regions.NavigationContext;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Defines the base class for all view models in the application that is associated to a view.
    /// </summary>
    public class AdtViewModelBase : DataAwareViewModel
    {
        
        /// <summary>
        /// Refers to the ADT State
        /// </summary>
        private AdtStateViewModel state;

        /// <summary>
        /// Indicates whether the state has been imported or not.
        /// </summary>
        private bool stateLoaded;

        /// <summary>
        /// Indicates whether the view is initialized or not.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Gets or sets the InpatientAdmission data provider. 
        /// </summary>
        [Import]
        public IInpatientAdmissionDataProvider InpatientAdmissionDataProvider { get; set; }

        #region Commands

        /// <summary>
        ///   Gets or sets the reload data command.
        /// </summary>
        /// <value>The reload data command.</value>
        public ICommand ReloadDataCommand { get; set; }

     
        /// <summary>
        ///     Gets or sets the DelegateCommand that executes to load the view model's data.  The <see cref="DataLoadParameters" />
        ///     control the behavior of the command.
        /// </summary>
        /// <value>
        ///     The Command for loading view-associated data.  The command takes a single
        ///     <see cref="DataLoadParameters" /> object as a parameter.
        /// </value>
        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        /// <summary>
        /// Gets AdtRegionManager to the region manager in the Initialize method.
        /// </summary>
        /// <value>
        /// The adt region manager.
        /// </value>
        protected IRegionManager AdtRegionManager { get; set; }
      
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdtViewModelBase"/> class.
        /// </summary>
        public AdtViewModelBase()
        {
            // Initialize the data load strategy
            this.DataLoadCommand = new DelegateCommand<DataLoadParameters>(this.ExecuteLoadCommand);
            // Data loads only when the view is a navigation target and is never refreshed on a
            // timer, so RefreshInterval of zero is unused. Reloads come only through
            // ReloadDataCommand.
            this.LoadStrategy = new DataLoadStrategy
                                    {
                                        InitializeOption = DataInitializeOptions.WhenIsNavTarget,
                                        RefreshOption = DataRefreshOptions.Never,
                                        RefreshInterval = TimeSpan.Zero,
                                        DataLoadCommand = this.DataLoadCommand
                                    };

            // Initialize the state and initialized to false
            stateLoaded = false;
            // Both flags start false. OnAdtStateLoaded runs exactly once, from whichever of the
            // State setter or Initialize completes second.
            initialized = false;

            // Initialize the reload data command
            ReloadDataCommand = new DelegateCommand<object>(ExecuteReloadDataCommand);
           
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets State that obtained from shell view .
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [Import]
        public AdtStateViewModel State
        {
            get { return state; }
            set
            {
                // The incoming state is initialized before it is stored. A null import would throw
                // here.
                value.Initialize();
                state = value;
                stateLoaded = true;
                // If the import lands after Initialize has run, the state hook fires here.
                // Otherwise Initialize fires it.
                if (initialized)
                {
                    // Each assignment of State after initialization calls this again, which
                    // registers ReloadDataCommand once more.
                    this.OnAdtStateLoaded();
                }
            }
        }
        #endregion

        #region Methods and Event Handlers

        /// <summary>
        ///     Determines whether this ViewModel instance can be considered the navigation target for the
        ///     requested navigation.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>
        ///     <see langword="True" /> if this instance can respond to navigation according to the state of its underlying data
        ///     signaled by <paramref name="navigationContext" />, otherwise <see langword="False" />.
        /// </returns>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        ///     Initialize is responsible for performing any setup and actions necessary to ready a viewmodel for use.
        ///     This could involve making data requests, setting state, creating subscriptions, etc.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // The base initialization runs before the subscription and region manager setup.
            base.Initialize(navigationContext);

            // Subscribe to the Division Changed Event
            this.EventAggregator.Subscribe<DivisionChangedEvent>(this.OnDivisionChanged);

            // Set the AdtRegionManager to the shell view region manager
            AdtRegionManager = navigationContext.RegionManager;
            // OnNavigatedTo is called from within Initialize, before initialized is set, so the
            // base navigation handling runs before the state hook.
            base.OnNavigatedTo(navigationContext);

            // Set initialized to true
            initialized = true;

            // If state is loaded, then invoke the OnAdtStateLoaded method
            if (stateLoaded)
            {
                // This covers the case where MEF imported State before navigation initialized the
                // view.
                this.OnAdtStateLoaded();
            }
        }

        /// <summary>
        /// Executes the load command.
        /// </summary>
        /// <param name="loadParameters">The DataLoadParameters.</param>
        protected virtual void ExecuteLoadCommand(DataLoadParameters loadParameters)
        {
            // No operation allowed here
        }

        /// <summary>
        /// Hook for subclasses, empty here. Subclasses call it when they must observe admissions
        /// before any load command runs.
        /// </summary>
        protected virtual void ObserveInpatientAdmissionDataProvider(IList<CurrentInpatientAdmission> admissions)
        {
            //no operation allowed here, call this method in child classes that need to Observe the Inpatient Admission before
            //triggering any LoadCommand
        }

        /// <summary>
        /// The method is triggered whenever the ADT State is obtained.
        /// </summary>
        protected virtual void OnAdtStateLoaded()
        {
            // Register the reload data command to refresh the current view
            State.RefreshAdtViewCommand.RegisterCommand(ReloadDataCommand);

        }

        /// <summary>
        /// Called when DivisionChangedEvent is triggered.
        /// </summary>
        /// <param name="args">The args.</param>
        public virtual void OnDivisionChanged(DivisionChangedEvent args)
        {
            // No operation allowed here.           
        }

        /// <summary>
        /// Execute the Reload the current view for the corresponding ADT workspace.
        /// </summary>
        protected virtual void ExecuteReloadDataCommand(object mode)
        {
            // No operation allowed here.              
        }



        #endregion
    }
}
