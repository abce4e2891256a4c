/*
 * Shared workspace controller that opens, switches, refreshes and closes patients, using Prism
 * region navigation and MEF composition. Public entry points build a UriQuery carrying PatientId
 * (plus Close or PatientUseCase) and navigate the application region to PatientWorkspaceView,
 * which routes back into ConfirmNavigationRequest and OnNavigatedTo on this instance.
 * OnNavigatedTo resolves a PatientBanner, then NavigatePatientSequence opens, selects or closes
 * the tile. Opening a new patient first gathers warnings and a sensitivity check, and may ask for
 * confirmation. Selection, banner and use-case views are then driven through
 * PatientWorkspaceRegionManager, which must be captured on the first OnNavigatedTo before any
 * region-based member is used.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.Resources;
using Brinotec.Modules.PatientWorkspace.Services;
using Brinotec.Modules.PatientWorkspace.Views;
using NLog;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
	/// <summary>
	/// ViewModel to open and manage patients in the workspace
	/// </summary>
    [Export(typeof(PatientWorkspaceViewModel))]
    [Export(typeof(IPatientWorkspaceService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
	public class PatientWorkspaceViewModel : NavigationControlViewModel, IPatientWorkspaceService
	{
		/// <summary>
		/// Banner handed directly to OpenPatientWorkspace(PatientBanner, ...). When OnNavigatedTo
		/// receives the same PatientId, it uses this object instead of querying the data service
		/// again.
		/// </summary>
		private PatientBanner transientOpenPatient;

		/// <summary>
		/// Import the popup-validating use case service.
		/// </summary>
		[Import]
		public PopupUseCaseService PopupUseCaseService { get; set; }

		/// <summary>
		/// Import the patient profile service.
		/// </summary>
		[Import]
		public IPatientProfileService PatientProfileService { get; set; }

        /// <summary>
        /// Cache of the patients open in the patient banner workspace.
        /// </summary>
        public Dictionary<string, WeakReference> PatientActiveInsuranceCache { get; set; } 

		/// <summary>
		/// Gets the currently open patients.
		/// </summary>
		public Dictionary<string, PatientBanner> OpenPatientTiles
		{
			// A new dictionary is built on every read, so callers get a snapshot keyed by tile ID.
			// ToDictionary throws if two tiles share an ID.
			get { return PatientTiles.ToDictionary(pt => pt.ID); }
		}

		/// <summary>
		/// Gets or sets the patient workspace region manager.
		/// </summary>
		/// <value>
		/// The region manager for all regions in the patient workspace.
		/// </value>
		public IRegionManager PatientWorkspaceRegionManager { get; set; }

		/// <summary>
		/// Per-patient region managers keyed by patient id. Entries are added by
		/// AddPatientRegionManager and dropped by ClearPatientWorkspace when a patient is closed.
		/// </summary>
		private readonly Dictionary<string, IRegionManager> regionDictionary = new Dictionary<string, IRegionManager>();

		/// <summary>
		/// Adds the patient region manager.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		/// <param name="regionManager">The region manager.</param>
		public void AddPatientRegionManager(string patientId, IRegionManager regionManager)
		{
			// The indexer overwrites any manager already registered for the same patient instead
			// of throwing on a duplicate key.
			regionDictionary[patientId] = regionManager;
		}

		/// <summary>
		/// Remove a patient region manager.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		public void RemovePatientRegionManager(string patientId)
		{
			// The guard makes removal of an unknown id a no-op.
			if (regionDictionary.ContainsKey(patientId))
			{
				regionDictionary.Remove(patientId);
			}
		}

		/// <summary>
		/// Return a patient's region manager
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		/// <returns></returns>
		public IRegionManager GetPatientRegionManager(string patientId)
		{
			if (!regionDictionary.ContainsKey(patientId))
			{
				// AddPatientWorkspaceItem relies on this throw, so it fails for a patient whose
				// region manager was never registered or was already removed.
				throw new Exception("Patient Id not found");
			}
			
			return regionDictionary[patientId];
		}

		/// <summary>
		/// Opens the patient workspace for the patient name given.
		/// </summary>
		/// <param name="patient">The patient request.</param>
		public void OpenPatientWorkspace(PatientBanner patient)
		{
            // An empty callback is passed so every overload funnels into the same navigation path.
            OpenPatientWorkspace(patient, r => { });
		}

		/// <summary>
		/// Opens the patient workspace.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		public void OpenPatientWorkspace(string patientId)
		{
            OpenPatientWorkspace(patientId, r => { });
		}

		/// <summary>
		/// Opens the patient workspace.
		/// </summary>
		/// <param name="patient">The patient request.</param>
        /// <param name="navigationCallback">Call back when navigation complete.</param>
		public void OpenPatientWorkspace(PatientBanner patient, Action<NavigationResult> navigationCallback)
		{
			// Stored before navigating so OnNavigatedTo can reuse this banner without a data
			// lookup.
			transientOpenPatient = patient;
			var query = new UriQuery
							{
								{"PatientId", patient.ID}
							};
			// The query yields a relative URI such as "PatientWorkspaceView?PatientId=42", which
			// ConfirmNavigationRequest and OnNavigatedTo then inspect.
			NavigatePatientInternal(query, navigationCallback);
		}

		/// <summary>
		/// Opens the patient workspace.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
        /// <param name="navigationCallback">Call back when navigation complete.</param>
        public void OpenPatientWorkspace(string patientId, Action<NavigationResult> navigationCallback)
        {
            // Unlike the banner overload, transientOpenPatient is not set here, so OnNavigatedTo
            // loads the banner through DataQueryService unless the transient banner happens to
            // have this id.
            var query = new UriQuery
                            {
                                {"PatientId", patientId}
                            };

            NavigatePatientInternal(query, navigationCallback);
        }

        /// <summary>
        /// Adds a patient workspace item
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="itemUri"></param>
        /// <param name="query"></param>
        public void AddPatientWorkspaceItem(string patientId, string itemUri, UriQuery query = null)
        {
            // The caller's query object is mutated by the Add below when one is supplied.
            if (query == null)
                query = new UriQuery();

            query.Add("PatientId", patientId);
                        
            var regionManager = GetPatientRegionManager(patientId);

            // Navigation happens in the patient's own region manager rather than the shared
            // workspace one. For patient "42", item "NotesView" and an empty query, the target is
            // "NotesView?PatientId=42".
            regionManager.RequestNavigate("PatientWorkspaceRegion", itemUri + query);
        }


        /// <summary>
        /// Open the patient view and initial use case.
        /// </summary>
        /// <param name="patientId"></param>
        /// <param name="usecaseUri"></param>
        /// <param name="query"></param>
        public void OpenPatientUseCase(string patientId, string usecaseUri, UriQuery query = null)
        {
            // The parameterless form discards the navigation result.
            OpenPatientUseCase(patientId, usecaseUri, r => { }, query);
        }

		/// <summary>
		/// Open the patient view and initial use case.
		/// </summary>
		/// <param name="patientId"></param>
		/// <param name="usecaseUri"></param>
		/// <param name="navigationCallback"></param>
		/// <param name="query"></param>
		public void OpenPatientUseCase(string patientId, string usecaseUri, Action<NavigationResult> navigationCallback, UriQuery query = null)
		{
			if (query == null)
				query = new UriQuery();

			// PatientId selects the tile, and PatientUseCase is later read by OpenPatientUsecase
			// to choose the view for PatientUseCaseRegion.
			query.Add("PatientId", patientId);
			query.Add("PatientUseCase", usecaseUri);

			NavigatePatientInternal(query, navigationCallback);
		}

		/// <summary>
		/// Resets a patient workspace to the default patient panel.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		public void ResetPatientWorkspace(string patientId)
		{
			// Queued on the dispatcher, so the reset runs after the current UI work completes
			// rather than inside it.
			Deployment.Current.Dispatcher.BeginInvoke(new Action(() => OpenPatientWorkspace(patientId, nav =>
			                                                                                                	{
			                                                                                                		// Comparing the nullable result with true treats a
			                                                                                                		// null result as failure, so the panel is restored
			                                                                                                		// only after a confirmed navigation.
			                                                                                                		if (nav.Result == true)
			                                                                                                		{
			                                                                                                			PatientWorkspaceRegionManager.RequestNavigate("PatientUseCaseRegion",
			                                                                                                			                                              "PatientPanelView?PatientId=" +
			                                                                                                			                                              patientId);
			                                                                                                		}
			                                                                                                	})));
		}

        /// <summary>
        /// Tells the blade navigation to close the current patient.
        /// </summary>
        /// <param name="patientId">The patient id.</param>
        public void ClosePatientWorkspace(string patientId)
        {
            // The Close flag makes ConfirmNavigationRequest route through the panel switch even
            // for the selected patient, and makes NavigatePatientSequence call ClosePatient.
            var query = new UriQuery
                            {
                                { "PatientId", patientId },
                                { "Close", "true" }
                            };

            // The close result is ignored; callers are not told whether the close was vetoed.
            NavigatePatientInternal(query, r => { });
        }

        /// <summary>
        /// Opens the patient pending task.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="navigationCallback">The callback to be called after opening is complete. The result is 'true'
        /// if dirty forms were prompted to save.</param>
        public void OpenPendingTask(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback)
        {
            // Items with a patient subject go inside the 'Patients' navigation.
            OpenPatientUseCase(item.Subject.ToString(), item.NavigationView, navigationCallback, item.Query);
        }

        #region Local Helpers

        #region Navigation Helpers

		/// <summary>
		/// Navigates the patient internal.
		/// </summary>
		/// <param name="query">The query.</param>
		/// <param name="navigationCallback">The navigation callback.</param>
		private void NavigatePatientInternal(UriQuery query, Action<NavigationResult> navigationCallback)
        {
			// Every patient request enters through this single navigation of the application
			// region to PatientWorkspaceView, with the query appended to the view name.
			RegionManager.RequestNavigate("ApplicationUseCaseNavigationRegion", new Uri("PatientWorkspaceView" + query, UriKind.Relative), navigationCallback, true);
		}

        #endregion

        #region Patient Common UseCases

        /// <summary>
        /// Opens the patient registration flow
        /// </summary>
        /// <param name="popupValidatingViewModel">The parent popup-validating view model.</param>
        /// <param name="name">The name.</param>
        public void OpenQuickRegister(PopupValidatingViewModel popupValidatingViewModel, string name)
        {
            // The current child use case is exited first, so the registration popup replaces it
            // rather than stacking on top of it.
            PopupUseCaseService.ExitChildUseCase(popupValidatingViewModel);
            // The typed name is passed as the argument to the QuickRegisterPatientView child use
            // case.
            PopupUseCaseService.OpenChildUseCase<QuickRegisterPatientView>("QuickRegisterPatientView", popupValidatingViewModel, name);
        }

        #endregion

        /// <summary>
        /// Builds a relative URI for a view with only PatientId. For "PatientPanelView" and "42" it
        /// gives "PatientPanelView?PatientId=42".
        /// </summary>
        private static Uri GetPatientUri(string viewName, string patientId)
        {
			var query = new UriQuery
			            	{
			            		{"PatientId", patientId}
			            	};

            return new Uri(viewName + query, UriKind.Relative);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the patient confirmation request.
        /// </summary>
        /// <value>
        /// The patient confirmation request.
        /// </value>
        public InteractionRequest<Confirmation> PatientConfirmationRequest { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is patient workspace in edit mode.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is patient workspace in edit mode; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// This indicator is used to disable certain controls when in edit mode.  The idea being that use cases that aren't
		/// safe to modify with a different patient shouldn't appear to be changeable.
		/// </remarks>
		public bool IsPatientWorkspaceInEditMode
		{
			get
			{
				// Requires PatientWorkspaceRegionManager to have been captured in OnNavigatedTo,
				// since the region lookup goes through it.
				var view = PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].ActiveViews.FirstOrDefault() as FrameworkElement;

				// Only the patient panel counts as not editing. Any other active view, or no
				// active view at all, since null is not a PatientPanelView, reports edit mode.
				if (view is PatientPanelView)
				{
					return false;
				}

				return true;
			}
		}

        /// <summary>
        /// Backing field for IsPatientDataStale. It is set by
        /// PatientNotificationProvider_PatientDataChanged and cleared by the refresh commands.
        /// </summary>
        private bool isPatientDataStale;

        /// <summary>
        /// Gets or sets a value indicating whether the open patient has potentially stale data.
        /// </summary>
        /// <value>
        /// <c>true</c> if the open patient data is stale; otherwise, <c>false</c>.
        /// </value>
        public bool IsPatientDataStale
        {
            get { return isPatientDataStale; }
            set
            {
                isPatientDataStale = value;

                // The notification is raised on every set, even when the value is unchanged.
                this.RaisePropertyChanged(() => IsPatientDataStale);
            }
        }

		/// <summary>
		/// Gets or sets the patient tiles currently open.
		/// </summary>
		public ObservableCollection<PatientBanner> PatientTiles { get; set; }

		private PatientBanner selectedPatient;

		/// <summary>
		/// Gets or sets the selected patient.
		/// </summary>
		public PatientBanner SelectedPatient
		{
			get
			{
			    return selectedPatient;
			}
			set
			{
			    // Assigning the already-selected banner falls through without navigating or
			    // raising a notification.
			    if (value != null)
			    {
			        if (selectedPatient != value)
			        {
			            // The patient-in-context flag and PatientId are set before navigation
			            // completes, so listeners see the requested patient while the panel switch
			            // is pending.
			            if (!AppContext.IsPatientInContext)
			                AppContext.IsPatientInContext = true;

			            AppContext.PatientId = value.ID;
			            
                        // Just change the view in the patient use case region
                        PatientWorkspaceRegionManager.RequestNavigate("PatientUseCaseRegion", GetPatientUri("PatientPanelView", value.ID), r =>
                        {
							// selectedPatient changes only after the use-case region actually
							// moves to the patient panel. A vetoed or failed navigation leaves the
							// old selection in place.
							if (r.Result.GetValueOrDefault())
							{
								selectedPatient = value;
								// On success, the banner and that patient's pending task are
								// opened as well.
								OpenPatientBanner(value.ID);
								OpenPatientPendingTask(value.ID, result => { });
							}
							else
							{
								// Rolls AppContext back to the previous selection, or to null if
								// none was selected.
								AppContext.PatientId = selectedPatient != null ? selectedPatient.ID : null;
							}
				
			                // Raised in both branches, so a bound selector that already shows the
			                // new tile snaps back when navigation was refused.
			                RaisePropertyChanged(() => SelectedPatient);
			            }, true);

			            // Returns before any synchronous notification; the notification comes only
			            // from the navigation callback.
			            return;
			        }
			    }
			    else
			    {
			        // A null assignment clears the selection synchronously, empties the banner and
			        // use-case regions, and drops the patient from AppContext.
			        selectedPatient = null;
			        RaisePropertyChanged(() => SelectedPatient);
                    ClearPatientBannerWorkspace();
                    AppContext.PatientId = null;
			    }
			}
		}

		#endregion

		#region NavigationAware Implementation

		/// <summary>
		/// Create the instance.
		/// </summary>
		public PatientWorkspaceViewModel()
		{
			// The logger is created here because the field is readonly.
			logger = LogManager.GetCurrentClassLogger();
			
			PatientTiles = new ObservableCollection<PatientBanner>();

			PatientConfirmationRequest = new InteractionRequest<Confirmation>();

			PatientActiveInsuranceCache = new Dictionary<string, WeakReference>();

			// Goes through the property, so it also raises a change notification during
			// construction.
			IsPatientDataStale = false;

            // Both commands are always executable, since their can-execute methods return true.
            RefreshPatientWorkspace = new DelegateCommand(ExecuteRefreshPatientWorkspaceCommand, CanExecuteRefreshPatientWorkspaceCommand);

            CancelRefreshPatientWorkspace = new DelegateCommand(ExecuteCancelRefreshPatientWorkspaceCommand, CanExecuteCancelRefreshPatientWorkspaceCommand);
		}

        private readonly Logger logger;

		/// <summary>
		/// Determines if a patient should be opened in the current patient blade manager.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
		/// <param name="continuationCallback">The continuation callback.</param>
		public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
		{
            // If there isn't a patient in context then who cares about patient use cases
		    if (SelectedPatient == null)
		    {
		        // With no patient selected there is no open use case that could object, so any
		        // navigation is allowed.
		        continuationCallback.Invoke(true);

		        return;
		    }

		    // If its not a request to open or switch to a patient or a use case for the current patient
			if (!(navigationContext.Uri.OriginalString.Contains("PatientWorkspaceView")))
			{
				// Navigation elsewhere must first return the current patient to the panel, which
				// gives the active use case the chance to cancel.
				ConfirmNavigationRequestInternal(navigationContext, continuationCallback);

				return;
			}

			// Requested a patient to open
			var patientId = navigationContext.Parameters["PatientId"];

			if (string.IsNullOrEmpty(patientId))
			{
				// A workspace request without PatientId is allowed as is; OnNavigatedTo then just
				// reselects the Patients item.
				continuationCallback.Invoke(true);

				return;
			}

		    // If its for the currently selected patient
			if (SelectedPatient.ID == patientId)
		    {			    
				// Just don't return if its a close request
                if (!string.IsNullOrEmpty(navigationContext.Parameters["Close"]))
                {
                    // Closing the selected patient also has to leave the current use case through
                    // the panel switch first.
                    ConfirmNavigationRequestInternal(navigationContext, continuationCallback);

                    return;
                }

                // Reopening the selected patient is allowed immediately, keeping its current use
                // case.
                continuationCallback.Invoke(true);

		        return;
		    }

                // A different patient is requested: the current use case must yield to the panel
                // before switching.
                ConfirmNavigationRequestInternal(navigationContext, continuationCallback);
		}

		/// <summary>
		/// Determines whether [is navigation target] [the specified navigation context].
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if this instance accepts the navigation request; otherwise, <see langword="false"/>.
		/// </returns>
		/// <param name="navigationContext">The navigation context.</param>
		public override bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Always true, so the same shared view model serves every PatientWorkspaceView request
			// instead of a new instance being created.
			return true;
		}

		/// <summary>
		/// Initializes the specified navigation context.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
        public override void Initialize(NavigationContext navigationContext)
        {
            // Both handlers are subscribed to run on the UI thread, because they touch region
            // views and observable collections.
            EventAggregator.Subscribe<PatientProfileChangedEvent>(OnPatientInformationChanged, ThreadOption.UIThread, false);

            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged, ThreadOption.UIThread, false);
		}

		/// <summary>
		/// Called when the view is navigated to.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
		public override void OnNavigatedTo(NavigationContext navigationContext)
		{
            base.OnNavigatedTo(navigationContext);

            // The region manager is captured only on the first navigation and kept afterwards.
            // Members that use it depend on this having happened.
            if (PatientWorkspaceRegionManager == null)
            {
                PatientWorkspaceRegionManager = navigationContext.RegionManager;
            }

            var patientId = navigationContext.Parameters["PatientId"];

			if (string.IsNullOrEmpty(patientId))
			{
				// Really shouldn't happen but just in case select the current patient in the blades.
                if (SelectedPatient != null)
                {
                    // Without a PatientId, the current patient's pending task is reopened if one
                    // is selected, and the Patients navigation item is highlighted.
                    OpenPatientPendingTask(SelectedPatient.ID, result => { });
                }

                WorkspaceService.SelectNavigationItem("Patients", false);

			    return;
			}

			// Make sure we don't exit a qr flow if a patient blade is already open
		    if ((transientOpenPatient != null) && (transientOpenPatient.ID == patientId))
		    {
				// Skips the data lookup and reuses the banner passed to OpenPatientWorkspace, so
				// an open quick-register flow is not lost.
				NavigatePatientSequence(navigationContext, transientOpenPatient);

                return;
			}
	
			// Look up the patient
            DataQueryService.GetDataItem<PatientBanner>("PatientBanner", patientId, false)
                .Subscribe(p =>
                {
                    // A null result goes straight to NavigatePatientSequence, which then only
                    // reselects the Patients item.
                    if (p != null)
                    {
                        // Populate the HRN for this division
                        var hrn = p.HealthRecordNumbers.FirstOrDefault(h => h.Facility.Id.Equals(AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture)));

                        // The record number is matched on the facility id equal to the current
                        // division id as an invariant string. If none matches, null is stored for
                        // that division.
                        p.SetHRN(hrn != null ? hrn.RecordNumber : null, AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture));
                    }

                    // Runs inside the subscription, so the open or close sequence happens only
                    // after the banner has arrived.
                    NavigatePatientSequence(navigationContext, p);
                });
		}

        /// <summary>
        /// Do not track this view.
        /// </summary>
        /// <returns></returns>
        public override bool TrackPageView()
        {
            // Child-views track page views.
            return false;
        }

        #endregion

        #region Event Subscribers

		/// <summary>
		/// Called when [patient information changed].
		/// </summary>
		/// <param name="e">The <see cref="Brinotec.Client.Infrastructure.Events.PatientProfileChangedEvent"/> instance containing the event data.</param>
        public void OnPatientInformationChanged(PatientProfileChangedEvent e)
        {
            // Only changes for the selected patient matter; events for other open tiles are
            // ignored.
            if (SelectedPatient == null || e.PatientId != SelectedPatient.ID)
            {
                // Banner is not open, no action needed.
                return;
            }

            switch (e.DataChanged)
            {
                case ProfileData.BasicDetails:
                case ProfileData.PatientPicture:
                case ProfileData.Alerts:
                case ProfileData.GeneralNote:
                case ProfileData.HealthRecordNumber:
                case ProfileData.CensusInformation:
                case ProfileData.PatientSecured:
                case ProfileData.PatientSecuredType:
                // Every category that the banner displays falls through to the same reload.
                case ProfileData.PatientSecuredReason:
                    // refresh banner data
                    var refreshedPatient = SelectedPatient;
                    DataQueryService.GetDataItem<PatientBanner>("PatientBanner", refreshedPatient.ID, true)
                        .Subscribe(p =>
                        {
                            // The existing instance is updated in place with the current division
                            // id, so bindings to it refresh without the tile being replaced.
                            refreshedPatient.Update(p, AppContext.CurrentDivision.ID.ToString());
                        });
                    break;
                // ProfileData values not listed in the switch also fall through without any
                // action.
                case ProfileData.Prompts:
                    // No impact to the banner
                    break;
                case ProfileData.PatientInsurance:
                    // No impact to the banner
                    break;
                case ProfileData.Physician:
                    // No impact to the banner
                    break;
                case ProfileData.Employer:
                    // No impact to the banner
                    break;
                case ProfileData.PointOfCare:
                    // No impact to the banner
                    break;
            }
		}

		/// <summary>
		/// Called when [division changed].
		/// </summary>
		/// <param name="arg">The argument.</param>
		public void OnDivisionChanged(DivisionChangedEvent arg)
		{
			// Iterates over an array copy because ClosePatient removes tiles from PatientTiles,
			// which would break a foreach over the live collection.
			var patientTiles = PatientTiles.ToArray();
			
			foreach (var patientTile in patientTiles)
			{
				ClosePatient(patientTile);
			}
		}

		#endregion

		#region PatientNotificationProvider Implementation

        /// <summary>
        /// Called when the patient data changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        public void PatientNotificationProvider_PatientDataChanged(object sender, PatientDataChangedEventArgs e)
		{
			// Banner is not open, no action needed.
            if (SelectedPatient == null || SelectedPatient.ID != e.PatientId)
				return;

			// Only raises the stale flag. The user then chooses the refresh or cancel command.
			IsPatientDataStale = true;
		}

		#endregion

		#region Local Methods

        private void OpenPatient(PatientBanner patientTile, Action<bool> patientOpened)
        {
            // Warnings are appended in order, and each format receives the next running count.
            // With Rhi set and a date of death, the two messages get 1 and 2.
            string warningMessage = string.Empty;
            int warningcount = 0;

            if ( patientTile.Rhi )
            {

                warningMessage = string.Format(StringResources.RhiWarning, ++warningcount);
            }
            if (patientTile.DateOfDeath.HasValue)
            {
                warningMessage += string.Format(StringResources.DeceasedPatientWarning, ++warningcount);
            }
            if ( ! patientTile.IsRegistered( AppContext.CurrentDivision.ID.ToString() ) )
            {
                warningMessage += string.Format(StringResources.NotRegisteredWarning, ++warningcount);
            }
            // The 20 is passed through to RecordIsInActive unchanged.
            if (patientTile.RecordIsInActive( AppContext.CurrentDivision.ID.ToString(), 20))//could be more facilities
            {
                warningMessage += string.Format(StringResources.InactiveWarning, ++warningcount);
            }

            // The sensitivity check is asynchronous, so the tile is added only inside this
            // subscription.
            DataQueryService.GetDataItem<SensitivePatientRecord>("CheckSensitivePatient", patientTile.ID).Subscribe(x =>
            {
                bool denied;
                bool trackingRequired;
                string message;
                if (!IsPatientSensitive(x, out denied, out trackingRequired, out message))
                {
                    // A non-sensitive result continues with only the warnings collected so far and
                    // no tracking.
                    ContinueOpenPatient(warningMessage, false, patientTile, patientOpened);
                    return;
                }

                if (denied)
                {
                    WorkspaceService.ShowError("Patient Record Warning", message);
					// A denied patient reports false after the error, so callers such as
					// NavigatePatientSequence skip the use case.
					patientOpened.Invoke(false);

                    return;
                }

                // A sensitive but allowed record adds one more numbered warning and carries the
                // tracking flag into the confirmation step.
                warningMessage += string.Format(StringResources.SensitiveWarning, ++warningcount);
                ContinueOpenPatient(warningMessage, trackingRequired, patientTile, patientOpened);

            });
        }

        /// <summary>
        /// Continues the open patient, and determines if there are warnings for the patient and displays them.
        /// </summary>
        /// <param name="warningMessage">The warning message.</param>
        private void ContinueOpenPatient(string warningMessage, bool trackingRequired, PatientBanner patientTile, Action<bool> patientOpened)
        {
            // With no warnings at all the patient opens without a prompt.
            if (string.IsNullOrWhiteSpace(warningMessage))
            {
                // The loading event is published before the tile is added and selected.
                EventAggregator.Publish(new PatientProfileLoadingEvent { PatientId = patientTile.ID });

                PatientTiles.Add(patientTile);
                // The tile is added before it is selected, so it is in PatientTiles when the
                // setter navigates to the panel.
                SelectedPatient = patientTile;
				patientOpened.Invoke(true);

				return;
            }

            // Reached only with at least one warning, so the prompt always has content.
            warningMessage += "\nClick OK to proceed.";

            // Prompt for the warning. 
            PatientConfirmationRequest.Raise(
                new Confirmation
                {
                    Content = warningMessage,
                    Title = "Patient Record Warning"
                }, (conf) =>
                {
                    // The tracking request is sent only when the user confirms; declining leaves
                    // the record untouched.
                    if (trackingRequired && conf.Confirmed)
                        DataQueryService.GetDataItem<object>("TrackSensitivePatient", patientTile.ID).Subscribe();

                    // If the user declines, no tile is added and patientOpened is not invoked.
                    if (conf.Confirmed)
                    {
                        EventAggregator.Publish(new PatientProfileLoadingEvent { PatientId = patientTile.ID });

                        PatientTiles.Add(patientTile);
                        SelectedPatient = patientTile;

                        patientOpened.Invoke(true);
                    }
                }
                );
        }

        /// <summary>
        /// Turns the sensitivity result into flags. Returns false only for identifier "0".
        /// Identifier "2" sets trackingRequired, "3" and "4" set denied, and "-1" or any other
        /// value returns true with both flags false.
        /// </summary>
        public bool IsPatientSensitive(SensitivePatientRecord result, out bool denied, out bool trackingRequired, out string message)
        {
            denied = false;
            trackingRequired = false;
            message = "";

            // The server message is kept only when non-empty; otherwise the out message stays an
            // empty string.
            if (!string.IsNullOrEmpty(result.ResultMessage))
            {
                message = result.ResultMessage;
            }

            switch (result.ResultIdentifier)
            {
                case "0": // Authorized, View not tracked
                    return false;
                case "2": // Authorized, View tracked
                    trackingRequired = true;
                    break;
                case "3": // Restricted, View not tracked; log them out
                case "4": // Restricted, view tracked; log them out
                    denied = true;
                    break;
                case "-1": // Error
                    break;
            }

            return true;
        }

		/// <summary>
		/// Opens the patient usecase.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
		private void OpenPatientUsecase(NavigationContext navigationContext)
		{
			// Reads the use case placed in the query by OpenPatientUseCase; when it is absent, the
			// panel from the selection stays shown.
			var patientUseCaseView = navigationContext.Parameters["PatientUseCase"];

			if (!string.IsNullOrWhiteSpace(patientUseCaseView))
			{
				// The full incoming parameter set is appended, so the use-case view receives
				// PatientId, PatientUseCase and any caller parameters.
				PatientWorkspaceRegionManager.RequestNavigate("PatientUseCaseRegion", new Uri(patientUseCaseView + navigationContext.Parameters, UriKind.Relative), r => { }, true);
			}
		}

		/// <summary>
		/// Opens the patient banner.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		private void OpenPatientBanner(string patientId)
		{
			// The banner region is driven separately from the use-case region, with its own
			// PatientId URI.
			PatientWorkspaceRegionManager.RequestNavigate("PatientBannerRegion", GetPatientUri("PatientBannerView", patientId), res => { }, false);
		}

		/// <summary>
		/// Opens the patient pending task.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
        /// <param name="navigationCallback"></param>
		private void OpenPatientPendingTask(string patientId, Action<NavigationResult> navigationCallback)
		{
            // The pending task is scoped by the "PatientWorkspace" context and the patient id.
            WorkspaceService.OpenPendingTask("PatientWorkspace", patientId, navigationCallback);
		}

		/// <summary>
		/// Closes the patient.
		/// </summary>
		/// <param name="patientTile">The patient tile.</param>
		private void ClosePatient(PatientBanner patientTile)
		{
            // Matching by ID lets a separately loaded banner object close the tile that is
            // actually open.
            var existingTile = PatientTiles.FirstOrDefault(x => x.ID.Equals(patientTile.ID));

			if (existingTile != null)
			{
				// The use-case view and the patient's region manager are removed before the
				// selection moves.
				ClearPatientWorkspace(patientTile.ID);

				// Selects the first other open tile, or null if none is left. Assigning null
				// clears the banner and AppContext; another tile triggers the panel navigation.
				SelectedPatient = PatientTiles.FirstOrDefault(tile => tile.ID != patientTile.ID);

				// The tile is removed only after the selection has moved away from it.
				PatientTiles.Remove(existingTile);

                // The profile service is told last, after the UI state for the patient is gone.
                PatientProfileService.PatientClosing(patientTile.ID);
			}
		}

		/// <summary>
		/// Navigates the patient sequence.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
		/// <param name="p">The p.</param>
		private void NavigatePatientSequence(NavigationContext navigationContext, PatientBanner p)
		{
			var patientTile = p;

			// A missing patient still highlights the Patients item but changes no tiles.
			if (patientTile == null)
			{
                WorkspaceService.SelectNavigationItem("Patients", false);

                return;
			}

			// Closing a patient case
			if (!string.IsNullOrEmpty(navigationContext.Parameters["Close"]))
			{
				// Closing a patient tile
				ClosePatient(patientTile);
			}
			else
			{
				// Opening a patient case

				// Check if the patient is open
                var existingTile = PatientTiles.FirstOrDefault(x => x.ID.Equals(patientTile.ID));

				if (existingTile == null)
				{
					// A new patient goes through warnings and confirmation; its use case opens
					// only if that reports success.
					OpenPatient(patientTile, 
                         opened =>
						 {
                            if (opened)
                            {
                                OpenPatientUsecase(navigationContext);
                            }
						 });
				}
				else
				{
					// An already open patient is just reselected, with no warnings shown again.
					SelectedPatient = existingTile;

					OpenPatientPendingTask(SelectedPatient.ID, result =>
					{
						// Determines if the dirty forms were saved.
						if (result.Result.HasValue)
						{
						    // The use case opens only when the pending task reports false. True,
						    // meaning dirty forms were prompted to save, and a null result both
						    // leave it closed.
						    if (!result.Result.Value)
						    {
						        OpenPatientUsecase(navigationContext);
						    }
						}
					});
				}
			}
            // Runs after every open or close path, though the open branches may still be waiting
            // on async callbacks.
            WorkspaceService.SelectNavigationItem("Patients", false);
		}

		/// <summary>
		/// Confirms the navigation request internal.
		/// </summary>
		/// <param name="navigationContext">The navigation context.</param>
		/// <param name="continuationCallback">The continuation callback.</param>
		private void ConfirmNavigationRequestInternal(NavigationContext navigationContext, Action<bool> continuationCallback)
		{
            // Switch back to patient panel
			PatientWorkspaceRegionManager.RequestNavigate("PatientUseCaseRegion", GetPatientUri("PatientPanelView", SelectedPatient.ID), navResult =>
                                                                                                        {
				if (navResult.Result.GetValueOrDefault())
				{
                    // Navigation continues only if the panel switch succeeded; a null result
                    // counts as refusal.
                    continuationCallback.Invoke(true);
                }
                else
                {
                    // Cancel navigation because switching back to the patient panel was cancelled
                    continuationCallback.Invoke(false);                    
                }
			}, true);
		}

		/// <summary>
		/// Clears the patient banner workspace.
		/// </summary>
		private void ClearPatientBannerWorkspace()
		{
			// Each region is cleared in its own try block, so a failure with the banner region
			// does not stop the use-case region from being cleared.
			try
			{
				object view = PatientWorkspaceRegionManager.Regions["PatientBannerRegion"].ActiveViews.FirstOrDefault();

				if (view != null)
				{
					// The banner view is only deactivated, so it stays in the region for reuse.
					PatientWorkspaceRegionManager.Regions["PatientBannerRegion"].Deactivate(view);
				}
			}
			catch (Exception)
			{
			}

			try
			{
				var view = PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].ActiveViews.FirstOrDefault() as FrameworkElement;

				if (view != null)
				{
					// The use-case view is removed from the region rather than just deactivated.
					PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].Remove(view);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clears the patient workspace.
		/// </summary>
		/// <param name="patientId">The patient id.</param>
		private void ClearPatientWorkspace(string patientId)
		{
			try
			{
				var view = PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].ActiveViews.FirstOrDefault() as FrameworkElement;

				// Falls back to any registered view when none is active; with no views at all, the
				// method returns before removing the region manager.
				if (view == null)
				{
					view = PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].Views.FirstOrDefault() as FrameworkElement;

					if (view == null)
					{
						return;
					}
				}

				// The DataContext is cleared before removal, detaching the view from its view
				// model.
				view.DataContext = null;

				PatientWorkspaceRegionManager.Regions["PatientUseCaseRegion"].Remove(view);

				// Unregistering the patient's region manager happens only after a view was found
				// and removed.
				RemovePatientRegionManager(patientId);
			}
			catch (Exception)
			{
			}
		}

		#region Patient Refresh Command

        /// <summary>
        /// Gets or sets the refresh patient workspace command.
        /// </summary>
        /// <value>
        /// The refresh patient workspace command.
        /// </value>
        public ICommand RefreshPatientWorkspace { get; set; }

        /// <summary>
        /// Gets or sets the cancel refresh patient workspace command.
        /// </summary>
        /// <value>
        /// The cancel refresh patient workspace command.
        /// </value>
        public ICommand CancelRefreshPatientWorkspace { get; set; }
		
        /// <summary>
        /// Determines whether this instance [can execute refresh patient workspace command].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute refresh patient workspace command]; otherwise, <c>false</c>.
        /// </returns>
		private bool CanExecuteRefreshPatientWorkspaceCommand()
        {
			return true;
        }

        /// <summary>
        /// Determines whether this instance [can execute cancel refresh patient workspace command].
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute cancel refresh patient workspace command]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteCancelRefreshPatientWorkspaceCommand()
        {
			return true;
        }

        /// <summary>
        /// Tells the blade navigation to open the current patient.
        /// </summary>
        private void ExecuteRefreshPatientWorkspaceCommand()
        {
			var patient = SelectedPatient;

			if (patient == null)
				return;

			// The same banner object is closed and then reopened, so warnings and the sensitivity
			// check run again.
			ClosePatient(patient);

			OpenPatient(patient, opened =>
			{
				// Only a reported failure marks the data stale again. A declined confirmation
				// never calls back, so the flag stays cleared.
				if (!opened)
					IsPatientDataStale = true;
			});

			// Cleared synchronously, before the asynchronous reopen has finished.
			IsPatientDataStale = false;
        }

        /// <summary>
        /// Executes the cancel refresh patient workspace command.
        /// </summary>
        private void ExecuteCancelRefreshPatientWorkspaceCommand()
        {
            // Dismisses the stale notice without reloading any patient data.
            IsPatientDataStale = false;
        }
        #endregion

        #endregion
	}
}
