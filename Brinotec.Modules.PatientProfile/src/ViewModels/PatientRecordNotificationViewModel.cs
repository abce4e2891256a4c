using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using FluentDateTime;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Resources;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PatientRecordNotificationViewModel : ProfileViewModelBase
    {
        int numErrors;

        int numWarnings;

        string regionToRefresh;

        List<RecordNotificationWrapper> patientRecordNotifications;

        /// <summary>
        /// Keys are notification ids as returned by the data query. A duplicate key throws while
        /// the type initializes, so each id may appear only once. An empty view name, as for "034",
        /// means that notification gets no FixIt link.
        /// </summary>
        private static readonly Dictionary<string, string> FixItViewNames = new Dictionary<string, string>
        {
            {"001","AobRoiEditView"},                   // AOB not on file
            {"002","PersonalDetailEditView"},           // UNKNOWN over 84
            {"102","PersonalDetailEditView"},           // UNKNOWN under 18
            {"003","AobRoiEditView"},                   // RELEASE OF INFORMATION ONLY NOT ON FILE
            {"004","PersonalDetailEditView"},           // RECORD NOT VALID By whom?
            {"005","PersonalDetailEditView"},           // RECORD NOT VALID - No suffix
            {"006","AddressEditView"},                  // UNKNOWN ADDRESS
            {"007","PersonalDetailEditView"},           // Invalid Zip code
            {"008","PersonalDetailEditView"},           // INVALID CITY
            {"009","PersonalDetailEditView"},           // INVALID CITY/ZIP
            {"010","PrivateInsuranceEditView"},         // INVALID NAIC CODE
            {"011","PrivateInsuranceEditView"},         // INVALID GROUP NUMBER
            {"012","GuarantorEditView"},                // INVALID FAMILY INS GUAR IN REL
            {"013","AobRoiEditView"},                   // RECVD DT-13 HR CLAIM PAY CODE
            {"014","AobRoiEditView"},                   // ANNUAL PAY PT. INFO REQUEST
            {"015","EmergencyContactEditView"},         // EMERGENCY CONTACT
            {"016","PrivateInsuranceEditView"},         // POLICY HOLDER IS RELATED, FIXIT DB
            {"017","PrivateInsuranceEditView"},         // INSURANCE INFORMATION EXPIRING
            {"019","PrivateInsuranceEditView"},         // POL HLD SALUTATION IS MISSING
            {"020","PrivateInsuranceEditView"},         // POL HLD ADDRESS IS MISSING
            {"021","PrivateInsuranceEditView"},         // POL HLD STATE CODE IS MISSING
            {"022","PrivateInsuranceEditView"},         // POL HLD ZIP CODE IS MISSING
            {"322","PrivateInsuranceEditView"},         // POL HLD ZIP CODE INVALID
            {"023","PrivateInsuranceEditView"},         // INS POLICY ID IS MISSING
            {"025","PrivateInsuranceEditView"},         // INS POLICY ID CANNOT BE SSN
            {"027","PrivateInsuranceEditView"},         // EMPLOYER INFO MISSING
            {"127","MedicaidEditView"},                 // Medicaid Reg Evergreen Exceeded Time
            {"227","MedicareEditView"},                 // Medicare Registration Expired
            {"327","RailRoadEditView"},                 // Rail Road Registration has Expired
            {"427","WorkmansCompEditView"},             // Wrkmen's Comp All Rights Reserved
            {"122","WorkmansCompEditView"},             // Wrkmen's Comp All Rights Reserved
            {"527","ThirdPartyLiabilityEditView"},      // TPL Suit against All Parties
            {"222","ThirdPartyLiabilityEditView"},      // TPL Suit against All Parties
            {"024","PrivateInsuranceEditView"},         // INS POLICY ID LENGTH

            {"034",""}, // GUARANTOR NAME MISSING
            {"036","MedicaidEditView"},                 // INVALID MEDICAID RECORD 
            {"136","MedicareEditView"},                 // INVALID MEDICARE RECORD
            {"030","MedicaidEditView"},                 // MEDICAID EVERGREEN PERMITTED
            {"031","MedicaidEditView"},                 // MEDICAID REG EVERGREEN EXPIRED
            {"236","RailRoadEditView"},                 // INVALID RAIL ROAD RECORD
            {"035","FamilyEditView"},                   // MEMBER 1 NOT LINKED
            {"037","InternetAccessEditView"},           // INTERNET ACCESS NOT ON FILE
            {"038","PersonalDetailEditView"},           // UNRESOLVED ETHNICITY
            {"039","MigrantEditView"},                  // MIGRANT WORKER NOT ON FILE
            {"040","MigrantEditView"},                  // HOMELESS NOT ON FILE
            {"041","LanguagesEditView"},                // UNRESOLVED LANGUAGE
            {"042","LanguagesEditView"},                // UNRESOLVED PT. INTERPRETER
            {"043","FamilyEditView"},                   // MEMBER 2 NOT LINKED
            {"048","AddressEditView"},                  // ADDRESS NOT VERIFIED
            {"052","PersonalDetailEditView"},           // INVALID RACE CODE
            {"120","MedicaidEditView"},                 // NO EVERGREEN MEDICAID RECORD ON FILE
            {"220","MedicaidEditView"},                 // INVALID EVERGREEN MEDICAID RECORD
            {"121","MedicaidEditView"},                 // EXPIRING MEDICAID RECERT
            {"054","PersonalDetailEditView"},           // INVALID FPL INCOME CODE
            {"055","PersonalDetailEditView"},           // INVALID WAGES
            {"056","TribalEditView"},                   // TRIBAL MEMBERSHIP EXPIRING
            {"057","TribalEditView"},                   // TRIBAL MEMBERSHIP NOT ON FILE
            {"053","PersonalDetailEditView"},           // INVALID FAMILY INCOME
            {"050","LanguagesEditView"},                // INVALID PRIMARY LANGUAGE
            {"049","PersonalDetailEditView"},           // INVALID VERIFIED DATE


        };

        public PatientRecordNotificationViewModel()
        {
            // The first activation runs the load command. KeepAlive refresh keeps the existing
            // instance between navigations instead of rebuilding it.
            LoadStrategy = new DataLoadStrategy { InitializeOption = DataInitializeOptions.InitializeWhenActivated, RefreshOption = DataRefreshOptions.Manual, DataLoadCommand = DataLoadCommand };

            FixPatientErrorCommand = new DelegateCommand<RecordNotificationWrapper>(OnFixPatientErrorCommand);
            PatientRecordNotifications = new List<RecordNotificationWrapper>();

            // The first load always fetches every region. After that, regionToRefresh keeps the
            // last value set by an event, so a later load without a new event reuses that region.
            regionToRefresh = "ALL";

        }

        #region Properties

        public List<RecordNotificationWrapper> PatientRecordNotifications
        {
            get { return patientRecordNotifications; }
            set
            {
                patientRecordNotifications = value;
                RaisePropertyChanged(() => PatientRecordNotifications);
            }
        }

        #endregion Properties

        public override String ToString()
        {
            return "Errors/Warnings";
        }

        /// <summary>
        /// Setting KeepAlive before navigating back keeps this view and its loaded list for reuse.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            KeepAlive = true;
            GoBack();
        }

        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // Handlers run on the UI thread because they change bound state. Passing false keeps
            // only a weak reference to this view model, so the subscription does not keep it
            // alive. PatientEventPredicate filters the events before they reach the handlers.
            EventAggregator.Subscribe<PatientBenefitCasesChangedEvent>(OnPatientBenefitsCaseInformationChanged, ThreadOption.UIThread, false, PatientEventPredicate);
            EventAggregator.Subscribe<PatientPriorAuthorizationChangedEvent>(OnPatientPriorAuthInformationChanged, ThreadOption.UIThread, false, PatientEventPredicate);
            EventAggregator.Subscribe<PatientAlternateResourcesChangedEvent>(OnPatientInsuranceChanged, ThreadOption.UIThread, false, PatientEventPredicate);
            EventAggregator.Subscribe<PatientMigrantHomelessStatusChangedEvent>(OnPatientMigrantHomelessInformationChanged, ThreadOption.UIThread, false, PatientEventPredicate);
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParams)
        {
            // Counts are reset before the activity check. If the load is skipped below, nothing is
            // published and the previously published counts remain in effect for other listeners.
            numErrors = 0;
            numWarnings = 0;

            //if there was a registration update to the threshold date;  mark all regions for updates.
            var patientBanner = PatientWorkspaceService.OpenPatientTiles[PatientId];
            // A record whose last update is more than three years old always reloads every region,
            // overriding any single region chosen by a change event.
            if (patientBanner.DateOfLastUpdate.IsBefore(3.Years().Ago()))
            {
                regionToRefresh = "ALL"; 

            }

            // The query runs only on an explicit refresh, or when the record is active for the
            // current division. The division id is formatted invariantly so the text does not
            // depend on the user's culture.
            if (loadParams.RefreshCache || patientBanner.RecordIsActive(AppContext.CurrentDivision.ID.ToString(CultureInfo.InvariantCulture), 3))
            {
                IsBusy = true;

                // A region-specific load replaces only that region's entries and keeps the rest of
                // the current list. "ALL" starts from an empty list, so every region is rebuilt
                // from the query results.
                var temp = regionToRefresh == "ALL"
                    ? new List<RecordNotificationWrapper>()
                    : PatientRecordNotifications.Where(x => x.PatientRecordNotification.Region != regionToRefresh).ToList();

                // The patient id and region are sent as query arguments. Each result is wrapped as
                // it arrives, and the list is only published in the completion callback, so
                // bindings never see a partial list.
                DataQueryService.GetDataItems<ErrorWarningNotification>("PatientRecordNotification", new[] { PatientId, regionToRefresh })
                                .Subscribe(x => { var wrapper = BuildNotificationWrapper(x); if (wrapper != null) temp.Add(wrapper); }, () =>
                {
                    // OrderBy is a stable sort, so entries keep their arrival order within each
                    // status. Which status comes first follows the enum's underlying values.
                    temp = temp.OrderBy(x => x.PatientRecordNotification.Status).ToList();
                    // A new list instance is assigned so the property setter raises
                    // PropertyChanged; adding to the existing list would not notify bindings.
                    PatientRecordNotifications = new List<RecordNotificationWrapper>(temp);

                    // The caller's completion callback runs before the counts are computed and
                    // published.
                    if (loadParams.OnCompleted != null)
                    {
                        loadParams.OnCompleted();
                    }

                    // With no entries both counts stay at the zero set at the top of the load, and
                    // the zero counts are still published.
                    if (temp != null && temp.Count > 0)
                    {
                        numErrors = temp.Count(x => x.PatientRecordNotification.Status == RecordNotificationStatus.Error);
                        numWarnings = temp.Count(x => x.PatientRecordNotification.Status == RecordNotificationStatus.Warning);
                    }

                    IsBusy = false;

                    // publish the number of errors and warning after searching databases.
                    EventAggregator.Publish(new PatientRecordCheckStatusLoadedEvent() { PatientId = PatientId, ErrorCount = numErrors, WarningCount = numWarnings });
                });
            }
        }

        /// <summary>
        /// Events for other patients, or without a patient id, are ignored so one open patient
        /// never reloads another patient's list.
        /// </summary>
        public void OnPatientInsuranceChanged(PatientAlternateResourcesChangedEvent args)
        {
            if (args != null && !string.IsNullOrWhiteSpace(args.PatientId) && args.PatientId == PatientId)
            {
                // Kinds of change not listed here leave the previously chosen region unchanged,
                // but the refresh below still runs.
                switch (args.DataChanged)
                {
                    case AlternateResourceData.Medicaid:
                        regionToRefresh = "MCD";
                        break;
                    case AlternateResourceData.Medicare:
                        regionToRefresh = "MCR";
                        break;
                    case AlternateResourceData.Railroad:
                        regionToRefresh = "RLD";
                        break;
                    case AlternateResourceData.Private:
                        regionToRefresh = "PVT";
                        break;
                    case AlternateResourceData.ThirdPartyLiability:
                        regionToRefresh = "TPL";
                        break;
                    case AlternateResourceData.WorkmanComp:
                        regionToRefresh = "WRK";
                        break;
                    case AlternateResourceData.Guarantor:
                        regionToRefresh = "GUR";
                        break;
                    case AlternateResourceData.HealthPlan:
                        regionToRefresh = "PVT";
                        break;
                    case AlternateResourceData.MSP:
                        regionToRefresh = "MSP";
                        break;
                }

                // force refresh of notifications for specified region
                DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
            }
        }

        public void OnPatientPriorAuthInformationChanged(PatientIdEvent args)
        {
            if (args == null || string.IsNullOrWhiteSpace(args.PatientId) || args.PatientId != PatientId)
                return;

            // PRIOR AUTHORIZATION INFORMATION CHANGED: PRI
            regionToRefresh = "PRI";

            // force refresh of notifications for specified region
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public void OnPatientMigrantHomelessInformationChanged(PatientIdEvent args)
        {
            if (args == null || string.IsNullOrWhiteSpace(args.PatientId) || args.PatientId != PatientId)
                return;

            // MIGRANT HOMELESS INFORMATION CHANGED: PRO
            regionToRefresh = "PRO";

            // force refresh of notifications for specified region
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        public void OnPatientBenefitsCaseInformationChanged(PatientIdEvent args)
        {
            if (args == null || string.IsNullOrWhiteSpace(args.PatientId) || args.PatientId != PatientId)
                return;

            // BENEFITS CASE INFORMATION CHANGED: CAS
            regionToRefresh = "CAS";

            // force refresh of notifications for specified region
            DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
        }

        /// <summary>
        /// Profile changes map to the region they affect. Most map to "PRO", while date of birth
        /// and status can change results in every region.
        /// </summary>
        public override void OnPatientProfileChanged(PatientProfileChangedEvent args)
        {

            // This runs for every profile change, before the region is chosen, including the kinds
            // that trigger no reload.
            ComputePatientActionsSequence(args);

            switch (args.DataChanged)
            {
                case ProfileData.PatientName:   // NAME: PRO
                case ProfileData.PatientSSN:   // SSN: PRO
                case ProfileData.Ethnicity:   // ETHNICITY: PRO
                case ProfileData.PatientSex:   // SEX: PRO
                case ProfileData.PatientAddress:  // ADDRESS: PRO
                case ProfileData.PrimaryCarePhysician:   // PCP: PRO
                case ProfileData.PatientLanguage:   // LANGUAGE: PRO
                case ProfileData.PatientVetInInfo: // VET IN: PRO
                case ProfileData.PatientHomeless:  // HOMELESS STATUS: PRO
                case ProfileData.PatientMigrantWorker:  // MIGRANT STATUS: PRO
                case ProfileData.PatientEmploymentStatus:  // FSA INFORMATION CHANGED: PRO
                    regionToRefresh = "PRO";
                    DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
                    break;
                // Hours changes deliberately trigger no reload.
                case ProfileData.PatientHours: // HOURS: noop
                    break;
                case ProfileData.PatientDateOfBirth: // DATEOFBIRTH: ALL
                case ProfileData.Status:   // STATUS: ALL, REGISTRATION INFORMATION CHANGED
                    regionToRefresh = "ALL";
                    DataLoadCommand.Execute(new DataLoadParameters { RefreshCache = true });
                    break;

                default:
                    break;
            }
        }

        #region Commands

        public ICommand FixPatientErrorCommand { get; set; }

        private void OnFixPatientErrorCommand(RecordNotificationWrapper obj)
        {
            // A blank view name means no FixIt link applies: the code is unmapped, mapped to an
            // empty name, or migrant/homeless display is switched off. Such a notification does
            // nothing when activated.
            if (obj == null || string.IsNullOrWhiteSpace(obj.NavigationView))
                return;

            // navigate directly to the edit view that contains the error to fix
            var query = new Microsoft.Practices.Prism.UriQuery();
            // Each notification parameter is passed through as a query value so the edit view can
            // open on the matching item.
            foreach (var item in obj.PatientRecordNotification.Parameters)
            {
                query.Add(item.Key, item.Value);
            }

            PatientWorkspaceService.OpenPatientUseCase(PatientId, obj.NavigationView, query);
        }

        #endregion Commands

        #region Helper Methods

        private RecordNotificationWrapper BuildNotificationWrapper(ErrorWarningNotification item)
        {
            // Items without an id produce null rather than a wrapper.
            if (item == null || string.IsNullOrWhiteSpace(item.NotificationId))
                return null;

            string navigationView = null;
            // Message text is looked up by the key "Code" plus the id. For example, id "001" reads
            // resource "Code001". A missing resource yields null and the message is left
            // unformatted.
            var errorMessage = PatientRecordNotificationStrings.ResourceManager.GetString("Code" + item.NotificationId);

            // Determine if we should put a FixIt link
            if (FixItViewNames.ContainsKey(item.NotificationId))
            {
                // Make sure migrant worker and homeless FixIt link is configurable
                navigationView = FixItViewNames[item.NotificationId];
                // Without registration parameters the mapped link is kept as is.
                if (RegistrationParameters != null)
                {
                    // The migrant worker ("039") and homeless ("040") links are hidden when the
                    // clinic does not display those fields, so the user is not sent to a screen
                    // without them.
                    if (item.NotificationId.Equals("039") && !RegistrationParameters.DisplayMigrantWorker) navigationView = string.Empty;
                    if (item.NotificationId.Equals("040") && !RegistrationParameters.DisplayHomless) navigationView = string.Empty;
                }
            }

            // Apply parameter to the error message which may include formatting
            if (!string.IsNullOrWhiteSpace(item.Message) && !string.IsNullOrWhiteSpace(errorMessage))
                errorMessage = string.Format(errorMessage, item.Message);

            // return the notification wrapper
            return new RecordNotificationWrapper
            {
                PatientRecordNotification = item,
                ErrorMessage = errorMessage,
                NavigationView = navigationView
            };
        }

        #endregion Helper Methods
    }

    /// <summary>
    /// Pairs a server notification with its resolved display text and the FixIt target view name. A
    /// null or empty NavigationView hides the link.
    /// </summary>
    public class RecordNotificationWrapper
    {
        public string ErrorMessage { get; set; }
        public ErrorWarningNotification PatientRecordNotification { get; set; }
        public string NavigationView { get; set; }
    }
}
