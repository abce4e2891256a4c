/*
 * Holds the state of the patient banner in a patient workspace: the banner record, the masked or
 * dash-formatted SSN, the death flag, the last-updated text, the record flags, the eligibility
 * modifiers and the alternate-resource status. Initialize and Revisit clear the SSN view and the
 * alternate-resource text, then LoadData reads the patient's banner from the workspace service's
 * open tiles and its insurance cache. Initialize also subscribes to profile and alternate-resource
 * events, which reload only for the current patient while its tile is still open. Commands toggle
 * the SSN display, close the workspace and fetch record flags or eligibility modifiers on demand
 * through DataQueryService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class PatientBannerViewModel : NavigationAwareViewModel
    {
        /// <summary>
        /// MEF sets property imports after the constructor runs, so this service can be used from
        /// Initialize onward but not in the constructor.
        /// </summary>
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        private PatientBanner patient;
        private string activeAlternateResource;
        private bool isViewingFullSSN;
        private string formattedSSN;
        private bool isDeadPatient;
        private string lastUpdatedText;
        private List<PatientRecordFlag> patientRecordFlags;
        private List<EligibilityModifierReason> patientEligibilitiesModifiers;
        private bool isEligibilityReason;

        public PatientBannerViewModel()
        {
            //default value
            IsViewingFullSSN = false;
            IsEligibilityReason = true;

            // The flag-menu command takes a CanExecute predicate that depends on Patient, which is
            // why the Patient setter re-raises CanExecuteChanged.
            this.CloseCommand = new DelegateCommand(ExecuteCloseCommand);
            this.ToggleSSNCommand = new DelegateCommand<object>(ExecuteToggleSSNCommand);
            this.PrfMenuOpeningCommand = new DelegateCommand(ExecutePrfMenuOpeningCommand, CanExecutePrfMenuOpeningCommand);
            this.ViewEligibilitiesCommand = new DelegateCommand<object>(ExecuteViewEligibilitiesCommand);
        }

        public PatientBanner Patient
        {
            get { return this.patient; }
            // After storing the banner, the setter re-evaluates the flag-menu command so its
            // enabled state follows the new patient's HasFlags value. The cast yields null if
            // another ICommand type has been assigned through the public setter, and then no
            // re-evaluation happens.
            set
            {
                this.patient = value;
                this.RaisePropertyChanged(() => this.Patient);
                var prfCommand = this.PrfMenuOpeningCommand as DelegateCommand;
                if (prfCommand != null)
                    prfCommand.RaiseCanExecuteChanged();
            }
        }

        public string ActiveAlternateResource
        {
            get { return activeAlternateResource; }
            set
            {
                activeAlternateResource = value;
                this.RaisePropertyChanged(() => this.ActiveAlternateResource);
            }
        }

        public bool IsViewingFullSSN
        {
            get { return isViewingFullSSN; }
            set 
            {
                isViewingFullSSN = value;
                RaisePropertyChanged(() => this.IsViewingFullSSN);
                RaisePropertyChanged(() => this.CanViewSocialSecurityNumber);
            }
        }

        /// <summary>
        /// This value is computed and has no backing field, so change notifications for it are
        /// raised by hand from IsViewingFullSSN and UpdatePatientInternal. It is true only with the
        /// "ViewSsnAction" permission, a loaded patient and a non-empty SSN.
        /// </summary>
        public bool CanViewSocialSecurityNumber
        {
            get
            {
                var hasAction = this.ActionCatalog.CanExecute("ViewSsnAction");
                return Patient != null && hasAction && !String.IsNullOrEmpty(Patient.SocialSecurityNumber);
            }
        }

        public string FormattedSSN
        {
            get { return formattedSSN; }
            set
            {
                formattedSSN = value;
                this.RaisePropertyChanged(() => this.FormattedSSN);
            }
        }

        public bool IsDeadPatient 
        {
            get { return isDeadPatient; }
            set
            {
                isDeadPatient = value;
                this.RaisePropertyChanged(() => this.IsDeadPatient);
            }
        }

        public string LastUpdatedText
        {
            get { return lastUpdatedText; }
            set
            {
                lastUpdatedText = value;
                this.RaisePropertyChanged(() => this.LastUpdatedText);
            }
        }

        public List<PatientRecordFlag> PatientRecordFlags
        {
            get { return patientRecordFlags; }
            set
            {
                patientRecordFlags = value;
                this.RaisePropertyChanged(() => this.PatientRecordFlags);
            }
        }

        public List<EligibilityModifierReason> PatientEligibilitiesModifiers
        {
            get { return patientEligibilitiesModifiers; }
            set
            {
                patientEligibilitiesModifiers = value;
                this.RaisePropertyChanged(() => this.PatientEligibilitiesModifiers);
            }
        }

        public bool IsEligibilityReason
        {
            get { return isEligibilityReason; }
            set
            {
                isEligibilityReason = value;
                this.RaisePropertyChanged(() => this.IsEligibilityReason);
            }
        }

        /// <summary>
        /// Subscriptions are made here, on each Initialize call. LoadData indexes OpenPatientTiles
        /// directly, so the PatientId parameter must already be a key of that dictionary.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            this.EventAggregator.Subscribe<PatientProfileChangedEvent>(OnPatientProfileChanged);
            this.EventAggregator.Subscribe<PatientAlternateResourcesActiveChangedEvent>(OnAlternateResourcesChanged);

            this.IsViewingFullSSN = false;
            this.ActiveAlternateResource = "";

            var patientId = navigationContext.Parameters["PatientId"];
            LoadData(patientId);
        }

        /// <summary>
        /// Accepting every request lets region navigation reuse this view for any patient instead
        /// of creating a new one.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void Revisit(NavigationContext navigationContext)
        {
            var patientId = navigationContext.Parameters["PatientId"];

            this.IsViewingFullSSN = false;
            this.ActiveAlternateResource = "";
            LoadData(patientId);
        }

        public ICommand CloseCommand { get; set; }

        public ICommand ToggleSSNCommand { get; set; }
        
        public ICommand PrfMenuOpeningCommand { get; set; }

        public ICommand ViewEligibilitiesCommand { get; set; }

        /// <summary>
        /// The workspace closes only when GetPendingTask returns no tasks for this patient;
        /// otherwise the command does nothing. Patient must be loaded first.
        /// </summary>
        public void ExecuteCloseCommand()
        {
            var attachedTasks = this.WorkspaceService.GetPendingTask("PatientWorkspace", this.Patient.ID);
            if (!attachedTasks.Any())
            {
                PatientWorkspaceService.ClosePatientWorkspace(this.Patient.ID);
            }
        }

        /// <summary>
        /// The sender's Name picks the action. "hbShow" shows the full number, "hbHide" only clears
        /// the flag and leaves FormattedSSN as it is, and any other sender is ignored.
        /// </summary>
        public void ExecuteToggleSSNCommand(object sender)
        {
            var hb = sender as HyperlinkButton;

            if (hb == null)
                return;

            switch(hb.Name)
            {
                case "hbShow":
                    this.IsViewingFullSSN = true;
                    this.FormattedSSN = this.Patient.PrintableSsn;
                    
                    // An SSN ending in "P", or an empty one, keeps PrintableSsn as the displayed
                    // value.
                    if(String.IsNullOrEmpty(Patient.SocialSecurityNumber) || Patient.SocialSecurityNumber.EndsWith("P"))   
                        break;
                   // The format pads the number to nine digits, so "012345678" parses to 12345678
                   // and is shown as "012-34-5678". If parsing fails, PrintableSsn stays.
                   if (Int64.TryParse(Patient.SocialSecurityNumber, out long ssn))                    
                        this.FormattedSSN = string.Format("{0:000-00-0000}", ssn);
                    break;
                case "hbHide":
                    this.IsViewingFullSSN = false;
                    break;
            }
        }

        public void ExecuteViewEligibilitiesCommand(object sender)
        {
            if (this.IsBusy)
                return;
            
            if (this.Patient == null)
                return;

            this.IsBusy = true; 

            // IsBusy stops a second query while one is running; it is cleared in the
            // completion and error callbacks.
            this.DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", this.Patient.ID)
                                 .Subscribe( (tmp) =>{ 

                                                 // Each value emitted replaces the whole list.
                                                 // IsEligibilityReason is only ever set to true here,
                                                 // and only when at least one reason exists.
                                                 PatientEligibilitiesModifiers = tmp.EligibilityModifierReason.ToList();
                                                 if(tmp.EligibilityModifierReason.Count > 0)
                                                     IsEligibilityReason = true;
                                              },
                                             (ex) => { this.IsBusy = false; },
                                             () => { this.IsBusy = false; });
        }

        /// <summary>
        /// Loads the active record flags of the patient shown when the flag menu opens.
        /// </summary>
        void ExecutePrfMenuOpeningCommand()
        {
            // Active flags are collected into a local list and published once, on completion, so
            // the bound list changes in a single step with all flags.
            var flags = new List<PatientRecordFlag>();
            this.DataQueryService.GetDataItems<PatientRecordFlag>("PatientRecordFlags", this.Patient.ID)
                .Where(x => x.Active == true)
                .Subscribe(flags.Add, () => { this.PatientRecordFlags = flags; });
        }

        /// <summary>
        /// The flag menu is enabled only when a patient is loaded and that patient's HasFlags is
        /// true.
        /// </summary>
        bool CanExecutePrfMenuOpeningCommand()
        {
            return this.Patient != null && this.Patient.HasFlags;
        }

        public void OnPatientProfileChanged(PatientProfileChangedEvent arg)
        {
            if (this.Patient == null || arg.PatientId != this.Patient.ID)
                return;

            //if the patient is not in the list of open tiles then exit
            if (!this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(arg.PatientId))
                return;
            
            // The open tile entry is the same object that LoadData reads. Stamping it with the
            // current user and today's date therefore makes the reloaded LastUpdatedText show this
            // change.
            PatientBanner patient = this.PatientWorkspaceService.OpenPatientTiles[arg.PatientId];              
            patient.LastUpdatedBy = this.AppContext.CurrentUser.Name;
            patient.DateOfLastUpdate = DateTime.Today;

            LoadData(arg.PatientId);
        }

        public void OnAlternateResourcesChanged(PatientAlternateResourcesActiveChangedEvent arg)
        {
            if (this.Patient == null || arg.PatientId != this.Patient.ID)
                return;

            //if the patient is not in the list of open tiles then exit
            if (!this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(arg.PatientId))
                return;

            // Unlike Initialize and Revisit, this path does not reset ActiveAlternateResource
            // first, so a patient missing from the insurance cache keeps its previous value.
            LoadData(arg.PatientId);
        }

        /// <summary>
        /// The banner is always refreshed first. Alternate-resource status is then set only when
        /// the insurance cache has an entry for the patient.
        /// </summary>
        void LoadData(String patientId)
        {
            UpdatePatientInternal(this.PatientWorkspaceService.OpenPatientTiles[patientId]);

            if (this.PatientWorkspaceService.PatientActiveInsuranceCache.ContainsKey(patientId))
            {
                var weakRef = this.PatientWorkspaceService.PatientActiveInsuranceCache[patientId];

                // A null or collected weak reference counts as having no active alternate
                // resource.
                if (weakRef == null || !weakRef.IsAlive)
                {
                    this.ActiveAlternateResource = "NO";
                    return;
                }

                try
                {
                    // The cached object's type is not fixed, so reflection looks for a public
                    // property named exactly "Active".
                    var activeProperty = weakRef.Target.GetType().GetProperties().FirstOrDefault(x => x.Name == "Active");

                    if (activeProperty != null)
                    {
                        // The value is cast to bool. A non-bool "Active", or a target collected
                        // between the IsAlive check and this read, throws and ends in "N/A"
                        // through the catch below.
                        this.ActiveAlternateResource = ((bool) activeProperty.GetValue(weakRef.Target, null)) ? "YES" : "NO";
                    }
                    else
                    {
                        this.ActiveAlternateResource = "N/A";
                    }
                }
                catch (Exception ex)
                {
                    this.ActiveAlternateResource = "N/A";
                }
            }   
        }

        /// <summary>
        /// The HRN is matched by comparing each facility Id string with the current division ID
        /// written in invariant culture, so a division ID of 512 matches a Facility.Id of "512".
        /// When nothing matches, SetHRN receives null.
        /// </summary>
        void UpdatePatientInternal(PatientBanner p)
        {
            // use the first HealthRecordNumber whose facility matches the current division
           var hrn = p.HealthRecordNumbers.FirstOrDefault(h => h.Facility.Id.Equals(this.AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture)));
            p.SetHRN(hrn);
            // Patient is set through the property so that bindings and the flag-menu command are
            // notified.
            this.Patient = p;

            this.IsDeadPatient = p.DateOfDeath != null;
            // PrintableSsn is the default shown value. Only users with the "ViewSsnAction"
            // permission get it replaced by the dashed nine-digit form below, while
            // IsViewingFullSSN is reset to false.
            this.FormattedSSN = p.PrintableSsn;

            // if the user is authorized to view the social security number, then format it
            if (this.ActionCatalog.CanExecute("ViewSsnAction"))
            {
                IsViewingFullSSN = false;
                if (!string.IsNullOrEmpty(Patient.SocialSecurityNumber) && !(Patient.SocialSecurityNumber.EndsWith("P")))
                {
                    if (Int64.TryParse(Patient.SocialSecurityNumber, out long ssn))                    
                        this.FormattedSSN = string.Format("{0:000-00-0000}", ssn);
                }
            }
            
            // The text is the short date in the current culture, followed by the updater's name in
            // parentheses when LastUpdatedBy is not empty.
            var timeText = p.DateOfLastUpdate.ToShortDateString();
            if (!String.IsNullOrEmpty(p.LastUpdatedBy))
                timeText = timeText + " (" + p.LastUpdatedBy + ")";

            this.LastUpdatedText = timeText;



            // CanViewSocialSecurityNumber depends on the newly assigned Patient, so it must be
            // re-announced after each load.
            this.RaisePropertyChanged(() => this.CanViewSocialSecurityNumber);
        }
    }
}
