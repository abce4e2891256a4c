using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.Resources;
using System;
using System.Reactive.Linq;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
	/// <summary>
	/// Responsible for handling the search criteria that is used to find a patient
	/// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientSearchHeaderViewModel : NavigationAwareViewModel
    {
        public int MinPopulateDelay { get; private set; }

        public int MinPrefixLength { get; private set; }

        private IObservable<PatientSearch> results;

        private IDisposable subscription;

        public InteractionRequest<Confirmation> PatientTileExceededRequest { get; set; }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        private ObservableCollection<PatientSearch> patientSearchResults;

        [Import]
        public PatientWorkspaceViewModel PatientWorkspaceViewModel { get; set; }

        public PatientSearchHeaderViewModel()
        {
            SearchPatientCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSearchPatientCommand);
            PatientSelectedCommand = new DelegateCommand<PatientSearch>(OnPatientSelectedCommand);
            AdvancedSearchCommand = new DelegateCommand(OnAdvancedSearchCommand);
            // Both registration commands share the same permission check. The check runs through
            // DelegateCommand's CanExecute, so if the permission changes, the buttons only
            // re-evaluate when the commands raise CanExecuteChanged.
            RegisterPatientCommand = new DelegateCommand(OnRegisterPatient, CanRegisterPatient);
            QuickRegisterPatientCommand = new DelegateCommand(OnQuickRegisterPatient, CanRegisterPatient);
            PatientSearchResults = new ObservableCollection<PatientSearch>();
            PatientTileExceededRequest = new InteractionRequest<Confirmation>();
            FocusPatientSearchCommand = new DelegateCommand(ExecuteFocusPatientSearchCommand);

            //--setting the min lenth prefix for the PatientAutoSearchBox
            MinPopulateDelay = 600;
            MinPrefixLength = 2;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Search results from one division must not carry over into another. The view clears
            // its last search whenever the division changes.
            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
        }

        /// <summary>
        /// This function is invoked when the division changes.
        /// </summary>
        /// <param name="obj"></param>
        public void OnDivisionChanged(DivisionChangedEvent obj)
        {
            InvokeRequestClearLastSearch(new EventArgs());
        }

        /// <summary>
        /// Event to raise request to clear the last search parameter
        /// </summary>
        public event EventHandler RequestClearLastSearch = delegate { };

        public void InvokeRequestClearLastSearch(System.EventArgs e)
        {
            var handler = RequestClearLastSearch;
            if (handler != null) handler(this, e);
        }

        public bool PatientSearchHasFocus { get; set; }

        public ObservableCollection<PatientSearch> PatientSearchResults
        {
            get { return this.patientSearchResults; }
            set
            {
                this.patientSearchResults = value;
                RaisePropertyChanged(() => PatientSearchResults);
            }
        }


        /// <summary>
        /// This function performs Permission Check Validation on Register Patient button
        /// </summary>
        /// <returns></returns>
        private bool CanRegisterPatient()
        {
            // The string must match the action name registered in the ActionCatalog. If the name
            // is wrong, registration is silently disabled rather than raising an error.
            return ActionCatalog.CanExecute("CanRegisterPatientAction");
        }

        #region Commands

        /// <summary>
        ///	Command to focus the patient serach box
        /// </summary>
        public ICommand FocusPatientSearchCommand { get; private set; }
        /// <summary>
        /// Command to execute search of patients using provided criteria
        /// </summary>
        public ICommand SearchPatientCommand { get; private set; }
        /// <summary>
        ///  Command to open the patient's workspace once the patient has been selected
        /// </summary>
        public ICommand PatientSelectedCommand { get; private set; }
        /// <summary>
        /// Command for viewing the advance patient search page
        /// </summary>
        public ICommand AdvancedSearchCommand { get; private set; }
        /// <summary>
        /// command for register patient button
        /// </summary>
        public ICommand RegisterPatientCommand { get; private set; }

        /// <summary>
        /// command for quick register patient button
        /// </summary>
        public ICommand QuickRegisterPatientCommand { get; private set; }

        #endregion

        #region Helpers

        private void ExecuteFocusPatientSearchCommand()
        {
            // Raising PropertyChanged without changing the value lets the view react and move
            // focus to the search box. The value of PatientSearchHasFocus itself is never set
            // here.
            RaisePropertyChanged(() => PatientSearchHasFocus);
        }

        /// <summary>
        /// Searches patients by the text typed in the search box, ten at a time; a page number of -1 means no
        /// paging. A new search drops the results of the one before.
        /// </summary>
        private void OnSearchPatientCommand(AutoCompleteSearchCommandArgs args)
        {
            if (subscription != null)
            {
                subscription.Dispose();
            }

            var found = new List<PatientSearch>();
            var query = DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", args.SearchText).Take(10);
            if (args.PageNumber > 0)
            {
                query = query.Skip(args.PageNumber * 10);
            }

            results = query;
            subscription = results.Subscribe(found.Add, () => { PatientSearchResults = new ObservableCollection<PatientSearch>(found); });
        }

        /// <summary>
        /// Helper method for Patient selected command
        /// </summary>
        /// <param name="selectedPatient"></param>
        private void OnPatientSelectedCommand(PatientSearch selectedPatient)
        {
            // The auto-complete box can send a null selection, for example when the text is
            // cleared. That case is ignored and not treated as an error.
            if (selectedPatient == null)
            {
                return;
            }

            // Six is the tile limit, and it only blocks patients who are not already open.
            // Selecting a patient whose tile already exists still goes through to
            // OpenPatientWorkspace, so an open patient can always be reached again.
            if ((PatientWorkspaceViewModel.PatientTiles.Count >= 6) && (PatientWorkspaceViewModel.PatientTiles.FirstOrDefault(x => x.ID == selectedPatient.ID) == null))
            {
                // The confirmation callback does nothing, so the warning is informational only. No
                // tile is closed and nothing is opened after the user dismisses it.
                PatientTileExceededRequest.Raise(new Confirmation() { Content = StringResources.PatientLimit, Title = "Patient Limit Warning" }, conf => { });
            }
            else
            {
                // The response callback is empty, so a failure to open the workspace is not
                // reported from this method.
                PatientWorkspaceService.OpenPatientWorkspace(selectedPatient.ID, resp => { });
            }
        }

        private void OnAdvancedSearchCommand()
        {
            WorkspaceService.OpenApplicationUseCase("PatientAdvancedSearchView");
        }

        /// <summary>
        /// This function opens the register patient view
        /// </summary>
        private void OnRegisterPatient()
        {
            WorkspaceService.OpenApplicationUseCase("RegisterPatientView");
        }

        /// <summary>
        /// This function opens the quick register patient view
        /// </summary>
        private void OnQuickRegisterPatient()
        {
            // A RadWindow is a window of its own and opens as a popup, not in a region.
            PopupUseCaseService.OpenChildUseCase<Views.QuickRegisterPatientView>("QuickRegisterPatientView");
        }
        #endregion
    }
}
