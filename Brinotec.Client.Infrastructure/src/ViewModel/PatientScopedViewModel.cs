/*
 * Patient screen base that loads the patient's banner and derives display and permission flags
 * from it. The first navigation sets PatientId. ComputePatientActions then fetches the
 * PatientBanner and fills the name, record number and CanEdit flags through the action catalog.
 * Initialize subscribes to profile-change events for this patient only, and
 * ComputePatientActionsSequence refetches for the kinds of change that affect those values. Data
 * loading is left to DataLoadCommand, which runs when the view is activated.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Reactive.Subjects;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Client.Infrastructure.Extensions;

namespace Brinotec.Client.Infrastructure.ViewModel
{
    public class PatientScopedViewModel : DataAwareViewModel
    {

        private string patientId;

        private string patientName;

        private string patientHrn;

        private bool canEditPatient;

        private bool canEditDeathInfo;

        private bool canEditHrn;

        private string title;

        public bool IsModuleActive
        {
            // True only when the workspace's selected module is named "Patients".
            get { return WorkspaceService.SelectedModule.Name == "Patients"; }
        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public IRegionManager PatientRegionManager { get; set; }

        public PatientScopedViewModel()
        {
            // Starts as the ToString result until a derived class sets another title.
            this.Title = this.ToString();
            // CanEditPatient starts true; the other edit flags keep their default of false until
            // the banner arrives.
            this.CanEditPatient = true;

            this.DataLoadCommand = new DelegateCommand<DataLoadParameters>(this.ExecuteLoadCommand);

            // The strategy holds the command and asks for it to run when the view is activated.
            // ExecuteLoadCommand is empty here, so nothing loads unless a derived class overrides
            // it.
            this.LoadStrategy =
            new DataLoadStrategy()
            {
                InitializeOption = DataInitializeOptions.InitializeWhenActivated,
                DataLoadCommand = this.DataLoadCommand
            };
        }

        public string PatientId
        {
            get
            {
                return this.patientId;
            }

            set
            {
                this.patientId = value;
                this.RaisePropertyChanged(() => this.PatientId);
            }
        }

        public string PatientName
        {
            get
            {
                return this.patientName;
            }

            set
            {
                this.patientName = value;
                this.RaisePropertyChanged(() => this.PatientName);
            }
        }

        public string PatientHrn
        {
            get
            {
                return this.patientHrn;
            }

            set
            {
                this.patientHrn = value;
                this.RaisePropertyChanged(() => this.PatientHrn);
            }
        }

        public bool CanEditPatient
        {
            get
            {
                return this.canEditPatient;
            }

            set
            {
                this.canEditPatient = value;
                this.RaisePropertyChanged(() => this.CanEditPatient);
            }
        }

        public bool CanEditDeathInfo
        {
            get
            {
                return this.canEditDeathInfo;
            }

            set
            {
                this.canEditDeathInfo = value;
                this.RaisePropertyChanged(() => this.CanEditDeathInfo);
            }
        }
        public bool CanEditHrn
        {
            get
            {
                return this.canEditHrn;
            }

            set
            {
                this.canEditHrn = value;
                this.RaisePropertyChanged(() => this.CanEditHrn);
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }

        public DelegateCommand<DataLoadParameters> DataLoadCommand { get; set; }

        protected virtual void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
        }

        #region Implemented Interfaces

        #region INavigationAware
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Reuse needs both a kept-alive instance and a matching PatientId query parameter;
            // otherwise Prism creates a new view.
            return this.KeepAlive && navigationContext.Parameters["PatientId"] == this.PatientId;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only the first navigation, while PatientId is empty, captures the patient and
            // fetches the banner; later visits leave both unchanged.
            if (string.IsNullOrEmpty(this.PatientId))
            {
                this.PatientId = navigationContext.Parameters["PatientId"];
                this.PatientRegionManager = navigationContext.RegionManager;
                // If a tile for this patient is already open in the workspace, the banner is read
                // without forcing a refresh; otherwise a refresh is requested.
                if (this.PatientWorkspaceService.OpenPatientTiles.ContainsKey(this.PatientId))
                {
                    ComputePatientActions(false);
                }
                else
                {
                    ComputePatientActions(true);
                }
            }

            // Runs after PatientId is set, so Initialize, which the base calls on the first visit,
            // already sees the patient.
            base.OnNavigatedTo(navigationContext);
        }

        #endregion
        #endregion

        #region view model specific

        /// <summary>
        /// Filter for the event subscription: only events carrying this view model's PatientId
        /// reach OnPatientProfileChanged.
        /// </summary>
        public bool PatientEventPredicate(PatientIdEvent checkEvent)
        {
            return checkEvent.PatientId == this.PatientId;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            // Handled on the UI thread. Passing false for keeping the subscriber reference alive
            // means the subscription alone does not keep this view model alive.
            this.EventAggregator.Subscribe<PatientProfileChangedEvent>(this.OnPatientProfileChanged,Microsoft.Practices.Prism.Events.ThreadOption.UIThread,false,PatientEventPredicate);
        }

        public virtual void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {
            ComputePatientActionsSequence(args);
        }

        protected virtual void ComputePatientActionsSequence(PatientProfileChangedEvent args)
        {
            // Only the first eight listed kinds of change refetch the banner with a forced
            // refresh. The other listed kinds, and any unlisted value, leave the display as it is.
            switch (args.DataChanged)
            {
                case ProfileData.PersonalDetail:
                case ProfileData.LegalName:
                case ProfileData.HealthRecordNumber:
                case ProfileData.RestrictedHealthInfo:
                case ProfileData.DeathInfo:
                case ProfileData.VeteranInfo:
                case ProfileData.PreferredName:
                case ProfileData.SOGI:
                    {
                        ComputePatientActions(true);
                        break;
                    }
                case ProfileData.NoticeOfPrivacyPractices:
                    {
                        break;
                    }
                case ProfileData.AdvanceDirectives:
                    {
                        break;
                    }
                case ProfileData.LegalDocuments:
                    {
                        break;
                    }
                case ProfileData.MigrantInfo:
                    {
                        break;
                    }
                case ProfileData.HomelessInfo:
                    {
                        break;
                    }
                case ProfileData.PatientRecordFlag:
                    {
                        break;
                    }
            }
        }

        protected void ComputePatientActions(bool refresh=false)
        {
             // Reads the "PatientBanner" item for this patient, passing refresh through and 5 as
             // the last argument. Everything below runs in the result callback.
             DataQueryService.GetDataItem<PatientBanner>("PatientBanner", this.PatientId, refresh,5).Subscribe(
             pSearch =>
             {
                 this.PatientName = pSearch.Name;
                 // An empty top-level number falls back to the list. With current division ID 12,
                 // the entry whose Facility.Id is "12" is used. No division, or no matching entry,
                 // leaves PatientHrn null.
                 if(string.IsNullOrEmpty(pSearch.HealthRecordNumber))
                 {
                     var hrn = (AppContext.CurrentDivision == null) ? null : pSearch.HealthRecordNumbers.FirstOrDefault(x => x.Facility.Id == AppContext.CurrentDivision.ID.ToString());
                     this.PatientHrn = (hrn != null) ? hrn.RecordNumber : null;
                 }
                 else
                 {
                     this.PatientHrn = pSearch.HealthRecordNumber;
                 }
                 
                 this.CanEditPatient =this.ActionCatalog.CanExecute("CanEditPatientAction", pSearch);
                 
                 // When DeadPatientAction fails, death info can be edited only if
                 // PatientRegisteredOnFacilityAction passes and RegistrationViewOnlyAction does
                 // not. When DeadPatientAction passes, the flag follows CanEditPatientAction.
                 if (this.ActionCatalog.CanExecute("DeadPatientAction", pSearch) == 
                     false)
                 {
                     this.CanEditDeathInfo =
                         this.ActionCatalog.CanExecute("PatientRegisteredOnFacilityAction",
                                                       pSearch) &&
                         this.ActionCatalog.CanExecute(
                             "RegistrationViewOnlyAction") == false;
                 }
                 else
                 {
                     this.CanEditDeathInfo = this.ActionCatalog.CanExecute("CanEditPatientAction", pSearch);                    
                 }
                         
                 // HRN editing needs both DeadPatientAction and IsRegistrationSupervisorAction to
                 // pass; the supervisor check is made without the banner.
                 this.CanEditHrn = this.ActionCatalog.CanExecute("DeadPatientAction", pSearch) && this.ActionCatalog.CanExecute("IsRegistrationSupervisorAction");

             });
        }

        #endregion
    }
}
