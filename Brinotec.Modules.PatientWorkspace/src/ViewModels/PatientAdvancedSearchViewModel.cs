/*
 * Holds the criteria for an advanced patient search, turns them into one space-separated keyword
 * string and shows the results page by page. Selecting or double-clicking a result row opens that
 * patient's workspace. Initialize subscribes to division changes and fills the gender and
 * eligibility lists from reference data. SearchPatient creates the result view for
 * "Patients/Search" in the current division on the first search and refreshes that same view on
 * later searches. Clearing the criteria, by command or on a division change, sets the result view
 * to null, so the next search builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Input;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Regions;
using System.Text;

namespace Brinotec.Modules.PatientWorkspace.ViewModels
{
    /// <summary>
    /// Shared creation makes MEF give every importer of this view model the same instance, so they
    /// all see the same criteria and results.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PatientAdvancedSearchViewModel : NavigationAwareViewModel
    {
        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public PatientAdvancedSearchViewModel()
        {
            ClearSearchCriteriaCommand = new DelegateCommand(ExecuteClearSearchCriteriaCommand);
            SearchPatientCommand = new DelegateCommand(OnSearchPatient);
            PatientSelectedCommand = new DelegateCommand(OnPatientSelected);
            DoubleClickCommand = new DelegateCommand<object>(OnDoubleClick);
            // This is the earliest birth date the picker accepts. It is built from its parts, so it
            // does not depend on the current culture.
            MinDateValue = new DateTime(1870, 12, 31);
            // This class sets the upper bound for the birth date only here, at construction.
            MaxDateValue = DateTime.Today;
            DateOfBirth = null;
            // Both lists start empty rather than null, so bindings have something to show until
            // Initialize's subscription delivers the reference data.
            EligibilityList = new List<ReferenceData>();
            GenderList = new List<ReferenceData>();

        }

        private List<ReferenceData> eligibilityList;
        public List<ReferenceData> EligibilityList
        {
            get { return eligibilityList; }
            set { eligibilityList = value; RaisePropertyChanged(() => EligibilityList); }
        }

        private List<ReferenceData> genderList;
        public List<ReferenceData> GenderList
        {
            get { return genderList; }
            set { genderList = value; RaisePropertyChanged(() => GenderList); }
        }

        private DataGridCollectionView<PatientSearch> patientSearchResults;
        public DataGridCollectionView<PatientSearch> PatientSearchResults
        {
            get { return patientSearchResults; }
            set { patientSearchResults = value; RaisePropertyChanged(() => PatientSearchResults); }
        }

        private string nameAlias;
        public string NameAlias
        {
            get { return nameAlias; }
            set { nameAlias = value; RaisePropertyChanged(() => NameAlias); }
        }

        private DateTime? dateOfBirth;
        public DateTime? DateOfBirth
        {
            get { return dateOfBirth; }
            set { dateOfBirth = value; RaisePropertyChanged(() => DateOfBirth); }
        }

        private string socialSecurityNumber;
        public string SocialSecurityNumber
        {
            get { return socialSecurityNumber; }
            set { socialSecurityNumber = value; RaisePropertyChanged(() => SocialSecurityNumber); }
        }

        private string healthRecordNumber;
        public string HealthRecordNumber
        {
            get { return healthRecordNumber; }
            set { healthRecordNumber = value; RaisePropertyChanged(() => HealthRecordNumber); }
        }

        private ReferenceData eligibilityStatus;
        public ReferenceData EligibilityStatus
        {
            get { return eligibilityStatus; }
            set { eligibilityStatus = value; RaisePropertyChanged(() => EligibilityStatus); }
        }

        private ReferenceData gender;
        public ReferenceData Gender
        {
            get { return gender; }
            set { gender = value; RaisePropertyChanged(() => Gender); }
        }

        private PatientSearch selectedPatient;
        public PatientSearch SelectedPatient
        {
            get
            {
                return selectedPatient;
            }
            set
            {
                selectedPatient = value;
                RaisePropertyChanged(() => SelectedPatient);
                // This keeps the guard in OnPatientSelected in step with the selection: null
                // disables it and any row enables it.
                CanViewPatientInfo = (value != null);
            }
        }

        private bool canViewPatientInfo;
        public bool CanViewPatientInfo
        {
            get
            {
                return canViewPatientInfo;
            }
            set
            {
                canViewPatientInfo = value;
                RaisePropertyChanged(() => CanViewPatientInfo);
            }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        /// <summary>
        /// The result view takes this value only when it is created, because Refresh is not given a
        /// page size.
        /// </summary>
        public int PageSize { get { return 13; } }

        public DateTime MaxDateValue { get; set; }

        public DateTime MinDateValue { get; set; }

        public ICommand ClearSearchCriteriaCommand { get; private set; }

        public DelegateCommand SearchPatientCommand { get; private set; }

        public DelegateCommand PatientSelectedCommand { get; private set; }

        public DelegateCommand<object> DoubleClickCommand { get; private set; }
        #region Command Methods

        private void ExecuteClearSearchCriteriaCommand()
        {
            NameAlias = null;
            DateOfBirth = null;
            SocialSecurityNumber = null;
            PhoneNumber = null;
            Gender = null;
            EligibilityStatus = null;
            HealthRecordNumber = null;
            // Dropping the result view makes the next SearchPatient create a new one, which picks
            // up the current division instead of refreshing the old one.
            PatientSearchResults = null;
        }

        private void OnSearchPatient()
        {
            SearchPatient();
        }

        /// <summary>
        /// The argument is ignored, so a double-click does exactly what the selection command does.
        /// </summary>
        private void OnDoubleClick(object obj)
        {
            OnPatientSelected();
        }

        private void OnPatientSelected()
        {
            // CanViewPatientInfo is true only while SelectedPatient is non-null, so this guard
            // keeps the next line from reading ID on null.
            if (!CanViewPatientInfo)
                return;

            PatientWorkspaceService.OpenPatientWorkspace(SelectedPatient.ID);
        }
        #endregion
        #region Convenience Methods

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Remove all History.
            NavigationJournal.Clear();
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse the existing instance for every navigation to this
            // view.
            return true;
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            EventAggregator.Subscribe<DivisionChangedEvent>(OnDivisionChanged);
            // CombineLatest waits until both sources have produced a value, then delivers the
            // latest of each in array order, so index 0 is the first source and index 1 the
            // second; the casts assume both are lists of ReferenceData.
            new[] { Ref.Sex, Ref.PatientEligibility }
            .CombineLatest()
            .Subscribe(xList =>
            {
                GenderList = (List<ReferenceData>)xList[0];
                EligibilityList = (List<ReferenceData>)xList[1];
            });
        }

        public void OnDivisionChanged(DivisionChangedEvent args)
        {
            // Clearing here stops a later search from refreshing results that were loaded for the
            // previous division.
            ExecuteClearSearchCriteriaCommand();
        }

        /// <summary>
        /// Terms are appended in a fixed order (eligibility id, gender name, birth date, record
        /// number, phone, name, SSN), each followed by a space. Empty or whitespace-only text
        /// fields are skipped, but other text is appended as typed. For example, phone "5551234567"
        /// and SSN "123456789" give "555-123-4567 123456789".
        /// </summary>
        private string BuildSearchFilter()
        {

            var builder = new StringBuilder();
            if (EligibilityStatus != null)
            {
                builder.Append(EligibilityStatus.Id).Append(" ");
            }

            if (Gender != null)
            {
                builder.Append(Gender.Name).Append(" ");
            }

            if (DateOfBirth != null)
            {
                // Custom format with a literal dash, so 7 March 1980 becomes "03-07-1980".
                builder.Append(DateOfBirth.Value.ToString("MM-dd-yyyy")).Append(" ");
            }

            if (!string.IsNullOrWhiteSpace(HealthRecordNumber))
            {
                builder.Append(HealthRecordNumber).Append(" ");
            }
            // Only a value of exactly 10 characters is split 3-3-4 with dashes, for example
            // "5551234567" to "555-123-4567". Any other length is dropped silently, and the
            // characters are not checked to be digits.
            if (!string.IsNullOrWhiteSpace(PhoneNumber)&&PhoneNumber.Length == 10)
                builder.Append(PhoneNumber.Substring(0, 3)).Append("-").
                    Append(PhoneNumber.Substring(3, 3)).
                    Append("-").Append(PhoneNumber.Substring(6)).Append(" ");

            if (!string.IsNullOrWhiteSpace(NameAlias))
            {
                builder.Append(NameAlias).Append(" ");
            }

            if (!string.IsNullOrWhiteSpace(SocialSecurityNumber))
            {
                // A 9-character value passes as typed. A 10-character value passes only if it ends
                // in "P", and every other length is left out.
                if (SocialSecurityNumber.Length == 9)
                {
                    builder.Append(SocialSecurityNumber).Append(" ");
                }
                if (SocialSecurityNumber.Length == 10 && SocialSecurityNumber.EndsWith("P"))
                {
                    builder.Append(SocialSecurityNumber).Append(" ");
                }
            }

            // This strips the separator left after the last term. With no criteria the result is
            // empty.
            return builder.ToString().TrimEnd(' ');
        }

        private void SearchPatient()
        {
            var keywordText = BuildSearchFilter();
            // With no usable criteria nothing happens, and the results already shown stay as they
            // are.
            if (string.IsNullOrWhiteSpace(keywordText))
                return;

            if (PatientSearchResults != null)
            {
                PatientSearchResults.Refresh(keywordText);
                // A refresh only changes the keywords. The route, division and page size stay as
                // they were when the view was created.
                return;
            }

            PatientSearchResults = new DataGridCollectionView<PatientSearch>("Patients/Search",
                                                                            AppContext.CurrentDivision.ID,
                                                                            null,
                                                                            PageSize,
                                                                            null,
                                                                            null,
                                                                            keywordText);
        }
        #endregion
    }
}
