/*
 * Checks the rules the patient profile view models apply by building models in memory, giving them
 * to a view model, and reading back the text or command state it exposes. Tests that load data set
 * Host as both the data query service and the patient workspace service. Host answers item
 * requests at once with its Record and cached lists with no rows, and it records each record-check
 * query but never answers it. It throws NotSupportedException for the rest, so a view model that
 * calls anything else fails its test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Xml.Linq;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.ViewModels;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Client.Tests
{
    /// <summary>
    /// The rules the module's view models apply to what they show. The AutoMapper maps of the
    /// module are not run here: AutoMapper reflects over every view model member, some of which
    /// are WPF types Mono does not have.
    /// </summary>
    public class ViewModelRuleTests
    {

        [Fact]
        public void ProfileShowsRhiStatusLatestLegalSexAndGenderIdentities()
        {
            // The test expects the legal sex entry with the latest EffectiveDate to win, with its
            // source name in parentheses. For gender, every identity entered on the latest
            // DateEntered is listed one per line, and the earlier MAN entry is left out.
            var profile = new PatientsProfile
            {
                RHI = new RestrictedHealthInformation { Status = new RhiStatus { Code = "A", Name = "APPROVED" }, ApprovedDate = new DateTime(2020, 1, 2), ApprovingOfficial = "DOE,JANE" },
                LegalSexDetails = new List<LegalSexDetails>
                {
                    new LegalSexDetails { EffectiveDate = new DateTime(2001, 1, 1), Name = new LegalSex { Name = "MALE" } },
                    new LegalSexDetails { EffectiveDate = new DateTime(2010, 1, 1), Name = new LegalSex { Name = "FEMALE" }, Source = new EligibilityModifiers { Name = "PASSPORT" } },
                },
                GenderIdentities = new List<GenderIdentities>
                {
                    new GenderIdentities { DateEntered = new DateTime(2010, 1, 1), Name = new GenderIdentity { Code = "F", Name = "WOMAN" }, Other = "X" },
                    new GenderIdentities { DateEntered = new DateTime(2010, 1, 1), Name = new GenderIdentity { Code = "OTH", Name = "OTHER" }, Other = "TWO-SPIRIT" },
                    new GenderIdentities { DateEntered = new DateTime(2005, 1, 1), Name = new GenderIdentity { Code = "M", Name = "MAN" } },
                },
            };
            // RhiStatus is expected as the status name, then " on " and the approval date in the
            // current culture's short date form, then " by " and the approving official.
            var vm = new SogiViewModel { Demographics = profile };
            Assert.Equal("APPROVED on " + new DateTime(2020, 1, 2).ToShortDateString() + " by DOE,JANE", vm.RhiStatus);
            // LegalSex and GenderIdentity are read from the profile model, not the view model, so
            // the model itself carries these rules.
            Assert.Equal("FEMALE (PASSPORT)", profile.LegalSex);
            // The WOMAN entry shows its name and ignores its Other text. The OTH entry shows its
            // Other text followed by its code in parentheses.
            Assert.Equal("WOMAN\nTWO-SPIRIT (OTH)", profile.GenderIdentity);
        }

        [Fact]
        public void DemographicsShortensLongTextsAndShowsTheLatestPhrAccess()
        {
            var demographics = new PatientDemographics
            {
                LocationOfHome = new string('A', 120),
                EligibilityModifierReason = new List<EligibilityModifierReason>
                {
                    new EligibilityModifierReason { EligibilityModifier = new EligibilityModifiers { Name = "ALPHA" } },
                    new EligibilityModifierReason { EligibilityModifier = new EligibilityModifiers { Name = "BETA" } },
                },
                PhrAccessHistory = new List<PhrAccess>
                {
                    new PhrAccess { ID = "1", PhrAccessDate = new DateTime(2019, 3, 7), Access = false },
                    new PhrAccess { ID = "2", PhrAccessDate = new DateTime(2021, 3, 7), Access = true },
                },
            };
            var vm = new DemographicsViewModel { Demographics = demographics };
            // Text over the limit is cut to its first 110 characters and marked with " ....", so
            // 120 A's come back as 110 A's plus that mark.
            Assert.Equal(new string('A', 110) + " ....", vm.LocationOfHome);
            Assert.Equal("(ALPHA, BETA)", vm.PatientEligibilityReasonsTooltip);
            Assert.Equal("(ALPHA, BETA)", vm.PatientEligibilityReasons);
            // The PHR access record with the latest date decides the answer, YES here because
            // Access is true. Its date is written month/day/year with slashes, as a fixed string,
            // unlike the culture-dependent RHI date.
            Assert.Equal("YES on 03/07/2021", vm.PhrAccess);
            Assert.Null(vm.PhrHandout);
        }

        [Fact]
        public void DeathTimeEnteredBeforeTheDateIsSavedWithIt()
        {
            var vm = new DeathInfoEditViewModel();
            // The time is set before any date exists. The test expects it to be kept and joined to
            // the date assigned next, giving that day at 14:30 rather than midnight.
            vm.DeathTime = new TimeSpan(14, 30, 0);
            vm.DateOfDeath = new DateTime(2020, 5, 3);
            Assert.Equal(new DateTime(2020, 5, 3, 14, 30, 0), vm.DateOfDeath);
        }

        [Fact]
        public void PersonalDetailAddsRaceRowsFromTheLastAndKeepsOne()
        {
            // A single race row cannot be removed. Adding from it appends a row whose
            // CollectionMethodId is expected to be "1", though the first row has none. After that,
            // only the new last row can add, and the first row can be removed.
            var vm = new PersonalDetailEditViewModel();
            var first = new RaceInformation { RaceId = "1" };
            vm.SelectedRaceList.Add(first);
            Assert.False(vm.RemoveRaceCommand.CanExecute(first));
            vm.AddRaceCommand.Execute(first);
            var added = vm.SelectedRaceList[1];
            Assert.Equal("1", added.CollectionMethodId);
            Assert.False(vm.AddRaceCommand.CanExecute(first));
            Assert.True(vm.AddRaceCommand.CanExecute(added));
            Assert.True(vm.RemoveRaceCommand.CanExecute(first));
        }

        [Fact]
        public void PersonalDetailKeepsTheRepeatedRaceErrorWhileTheRepeatStays()
        {
            // Two rows repeat race 1 and a third uses race 2. Removing the race-2 row leaves the
            // repeat in place, so the error shown for it must stay on.
            var vm = new PersonalDetailEditViewModel { RaceList = new List<ReferenceData> { new ReferenceData { Id = "1", Code = "2106-3" }, new ReferenceData { Id = "2", Code = "1002-5" } } };
            var other = new RaceInformation { RaceId = "2" };
            vm.SelectedRaceList = new ObservableCollection<RaceInformation> { new RaceInformation { RaceId = "1" }, new RaceInformation { RaceId = "1" }, other };
            vm.DisplayRaceError = true;
            vm.RemoveRaceCommand.Execute(other);
            Assert.True(vm.DisplayRaceError);
        }

        [Fact]
        public void RecordNotificationsReloadTheRegionOfTheChangedInsurance()
        {
            var host = new Host();
            host.OpenPatientTiles["7"] = new PatientBanner { DateOfLastUpdate = DateTime.Today };
            var vm = new PatientRecordNotificationViewModel { PatientWorkspaceService = host, DataQueryService = host, PatientId = "7" };

            // Each insurance change sends one record-check query whose filters are the patient id
            // and a region code. Host joins these with a space, so the Medicaid change and then
            // the Medicare change give the two entries expected below, in that order.
            vm.OnPatientInsuranceChanged(new PatientAlternateResourcesChangedEvent("7", AlternateResourceData.Medicaid));
            vm.OnPatientInsuranceChanged(new PatientAlternateResourcesChangedEvent("7", AlternateResourceData.Medicare));

            Assert.Equal(new[] { "7 MCD", "7 MCR" }, host.Queried);
        }

        [Fact]
        public void AddressHistoryShowsThePreviousCommunitiesThatArrive()
        {
            // Host returns this record for any item request through Observable.Return, so it
            // arrives during Initialize and the assertions can follow directly.
            var moved = new PreviousCommunityModel { DateMoved = new DateTime(2010, 1, 1) };
            var host = new Host { Record = new PatientDemographics { PreviousCommunities = new List<PreviousCommunityModel> { moved }, PhrAccessHistory = new List<PhrAccess>() } };
            var vm = new AddressHistoryViewModel { DataQueryService = host, PatientId = "7" };
            var changed = new List<string>();
            vm.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            vm.Initialize(new NavigationContext(null, new Uri("AddressHistoryView", UriKind.Relative)));

            // The list must be announced through PropertyChanged and must hold exactly the
            // community that arrived.
            Assert.Contains("PreviousCommunities", changed);
            Assert.Equal(new[] { moved }, vm.PreviousCommunities);
        }

        /// <summary>
        /// Records the record-check queries a view model sends, which never answer; the item and cached lists a view
        /// model asks for answer with the record and no rows.
        /// </summary>
        private class Host : IDataQueryService, IPatientWorkspaceService
        {
            /// <summary>
            /// Holds one space-joined string per record-check query, in call order.
            /// </summary>
            public readonly List<string> Queried = new List<string>();

            /// <summary>
            /// GetDataItem casts this record to the requested type itself, so a record of another
            /// type throws InvalidCastException at the call.
            /// </summary>
            public object Record { get; set; }

            private readonly Dictionary<string, PatientBanner> tiles = new Dictionary<string, PatientBanner>();

            public Dictionary<string, PatientBanner> OpenPatientTiles { get { return tiles; } }

            /// <summary>
            /// Records the filters, for example ("7", "MCD") as "7 MCD". It returns a sequence that
            /// never produces a value, so only the request is checked.
            /// </summary>
            public IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class
            {
                Queried.Add(string.Join(" ", filters));
                return Observable.Never<T>().AsQbservable();
            }

            public IObservable<XElement> GetModuleCatalog() { throw new NotSupportedException(); }

            public IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class { return Observable.Return((T)Record); }

            public IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = "~all") { throw new NotSupportedException(); }

            public IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class { throw new NotSupportedException(); }

            /// <summary>
            /// Any cached list a view model loads comes back empty rather than failing.
            /// </summary>
            public IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class { return Observable.Return<IList<T>>(new List<T>()); }

            public void RemoveCachedReferenceData(string resourceName) { throw new NotSupportedException(); }

            public IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class { throw new NotSupportedException(); }

            public IRegionManager PatientWorkspaceRegionManager { get; set; }

            public Dictionary<string, WeakReference> PatientActiveInsuranceCache { get; set; }

            /// <summary>
            /// No patient is selected, the workspace is never in edit mode, the workspace actions
            /// below do nothing, and no region manager is found.
            /// </summary>
            public PatientBanner SelectedPatient { get { return null; } }

            public bool IsPatientWorkspaceInEditMode { get { return false; } }

            public void OpenPatientWorkspace(string patientId) { }

            public void OpenPatientWorkspace(string patientId, Action<NavigationResult> navigationCallback) { }

            public void OpenPatientWorkspace(PatientBanner patient) { }

            public void OpenPatientWorkspace(PatientBanner patient, Action<NavigationResult> navigationCallback) { }

            public void ClosePatientWorkspace(string patientId) { }

            public void AddPatientWorkspaceItem(string patientId, string itemUri, UriQuery query = null) { }

            public void OpenPatientUseCase(string patientId, string usecaseUri, UriQuery query = null) { }

            public void OpenPatientUseCase(string patientId, string usecaseUri, Action<NavigationResult> navigationCallback, UriQuery query = null) { }

            public void OpenPendingTask(PendingTaskNavigationItem item, Action<NavigationResult> navigationCallback) { }

            public void AddPatientRegionManager(string patientId, IRegionManager regionManager) { }

            public void RemovePatientRegionManager(string patientId) { }

            public IRegionManager GetPatientRegionManager(string patientId) { return null; }

            public void ResetPatientWorkspace(string patientId) { }

            public void OpenQuickRegister(PopupValidatingViewModel popupValidatingViewModel, string name) { }
        }
    }
}
