/*
 * Holds every answer of one patient's Medicare secondary payer questionnaire, moves the user
 * through its pages and submits it. Every answer setter raises its change and runs Validate again,
 * and the page commands validate too, so the errors always follow the rules for CurrentPage.
 * Initialize waits for both the relationship list and the secondary-reason list before it starts
 * dirty tracking. The employer and insurer lookups fill two result collections that stay the same
 * instances for the life of the view model. ExecuteDefaultCommand validates, maps this view model
 * onto one AddMspPatient message, announces the change and goes back on success, and shows a
 * localized error on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// The full Medicare secondary payer questionnaire of a patient (opened from the Medicare screen
    /// with the PatientId parameter). Its pages follow the validator: 0 part 1 (black lung, work
    /// injury), 1 part 2 (accident), 2 part 3 (age, disability, ESRD), 3 part 4 (age), 4 part 5
    /// (disability), 5 part 6 (ESRD), 6 signature. Next validates the page before moving on; save
    /// sends the whole questionnaire as one AddMspPatient.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MspQuestionaireViewModel : PatientScopedEditViewModel
    {
        /// <summary>
        /// The signature page, the last one.
        /// </summary>
        public const int LastPage = 6;

        /// <summary>
        /// One backing field per answer, with the p1 to p6 prefixes matching the parts listed
        /// above. The nullable booleans and dates stay null until answered, so an unanswered
        /// question is kept apart from an answered No (false).
        /// </summary>
        private int currentPage;
        private IList<ReferenceData> relationships;
        private IList<ReferenceData> medicareSecondaryReasons;
        /// <summary>
        /// Not nullable, unlike the other dates; the constructor sets it to today, so it is never
        /// empty.
        /// </summary>
        private DateTime dateSurveyGiven;
        private DateTime? signatureDate;
        private bool? isMspPatient;
        private ReferenceData medicareSecondaryReason;
        private bool? isReasonAge;
        private bool? isReasonDisability;
        private bool? isReasonEsrd;
        private bool? p1ReceivingBlBenefits;
        private DateTime? p1DateBlackLungBenefitsBegan;
        private bool? p1ServicesPaidByGovtProgram;
        private bool? p1HasTheDvaAgreedToPay;
        private bool? p1WasThisWorkRelated;
        private DateTime? p1DateOfInjuryIllness;
        private Insurer p1NameOfWorkmansCompPlan;
        private string p1PatientsPolicyOrIdNumber;
        private Employer p1NameOfPatientsEmployer;
        private bool? p2WasThisNonWorkRelated;
        private DateTime? p2DateOfAccident;
        private Insurer p2NameOfTplInsurer;
        private string p2TplClaimNumber;
        private bool? p2WasAnotherPartyResponsible;
        private Insurer p2ResponsiblePartyInsurer;
        private string p2ResponsiblePartyClaimNumber;
        private bool? p4AreYouCurrentlyEmployed;
        private Employer p4PatientsEmployer;
        private DateTime? p4DateOfRetirement;
        private bool? p4IsSpouseCurrentlyEmployed;
        private Employer p4SpousesEmployer;
        private DateTime? p4SpousesDateOfRetirement;
        private bool? p4GhpSelf;
        private bool? p4GhpSpouse;
        private bool? p4GhpBoth;
        private bool? p4GhpNo;
        private bool? p4DoesGhpEmploy20_OrMore;
        private Insurer p4Ghp;
        private string p4PolicyIdNumber;
        private string p4GroupIdNumber;
        private string p4PolicyHolder;
        private ReferenceData p4RelationshipToPatient;
        private bool? p5AreYouCurrentlyEmployed;
        private Employer p5Employer;
        private DateTime? p5DateOfRetirement;
        private DateTime? p5SpousesDateOfRetirement;
        private bool? p5FamilyMbrEmployed;
        private Employer p5FamilyMbrsEmployer;
        private bool? p5GhpSelf;
        private bool? p5GhpSpouse;
        private bool? p5GhpBoth;
        private bool? p5GhpNo;
        private bool? p5GhpEmploys100_OrMore;
        private Insurer p5Ghp;
        private string p5PolicyIdNumber;
        private string p5GroupIdNumber;
        private string p5PolicyHolder;
        private ReferenceData p5RelationshipToPatient;
        private bool? p6GhpSelf;
        private bool? p6GhpSpouse;
        private bool? p6GhpFm;
        private bool? p6GhpNo;
        private Insurer p6Ghp;
        private string p6PolicyIdNumber;
        private string p6GroupIdNumber;
        private string p6PolicyHolder;
        private ReferenceData p6RelationshipToPatient;
        private Employer p6Employer;
        private bool? p6RecdKidneyTransplant;
        private DateTime? p6DateOfTransplant;
        private bool? p6RecdMaintDialysisTreat;
        private DateTime? p6DateDialysisBegan;
        private DateTime? p6DateTrainingStarted;
        private bool? p6Within30MonthPeriod;
        private bool? p6McrBasedOnAgeEsrdDisabil;
        private bool? p6InitEntitlementToMcr;
        private bool? p6WorkAgedOrDisabApply;

        public MspQuestionaireViewModel()
        {
            // The validator is assigned first because the DateSurveyGiven setter on the next line
            // already calls Validate.
            Validator = new MspQuestionaireViewModelValidator();
            DateSurveyGiven = DateTime.Today;
            // These collections are created once and never replaced; the searches pass them to
            // SearchResults.Fill, so anything bound to them keeps the same instance.
            EmployerSearchResults = new ObservableCollection<Employer>();
            InsurerSearchResults = new ObservableCollection<Insurer>();
            NextPageCommand = new DelegateCommand(OnNextPage);
            PreviousPageCommand = new DelegateCommand(OnPreviousPage);
            EmployerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnEmployerSearch);
            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearch);
        }

        #region Paging

        /// <summary>
        /// The page shown (0 to LastPage); the validator's page rules read it.
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                // IsFirstPage and IsLastPage are computed from this value, so their notifications
                // are raised here; without them, bindings to those two would never update.
                currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
                RaisePropertyChanged(() => IsFirstPage);
                RaisePropertyChanged(() => IsLastPage);
            }
        }

        public bool IsFirstPage
        {
            get { return CurrentPage == 0; }
        }

        public bool IsLastPage
        {
            // True only on page 6, the page where OnNextPage stops moving forward.
            get { return CurrentPage == LastPage; }
        }

        public ICommand NextPageCommand { get; private set; }

        public ICommand PreviousPageCommand { get; private set; }

        /// <summary>
        /// Moves on only when the answers of this page pass.
        /// </summary>
        private void OnNextPage()
        {
            // Example: on page 2 with a missing required answer, Validate fails and the page stays
            // at 2. On LastPage the command does nothing, even when the answers pass.
            if (CurrentPage < LastPage && Validate())
            {
                CurrentPage++;
            }
        }

        private void OnPreviousPage()
        {
            if (CurrentPage > 0)
            {
                // Validation runs after the decrement, so the errors shown belong to the page just
                // returned to. Going back never requires the page being left to pass.
                CurrentPage--;
                Validate();
            }
        }

        #endregion

        #region Lists

        public IList<ReferenceData> Relationships
        {
            get { return relationships; }
            // Set once from Initialize; the list is replaced as a whole, so the notice covers the
            // list, not changes to its items.
            set { relationships = value; RaisePropertyChanged(() => Relationships); }
        }

        public IList<ReferenceData> MedicareSecondaryReasons
        {
            get { return medicareSecondaryReasons; }
            set { medicareSecondaryReasons = value; RaisePropertyChanged(() => MedicareSecondaryReasons); }
        }

        public ObservableCollection<Employer> EmployerSearchResults { get; private set; }

        public ObservableCollection<Insurer> InsurerSearchResults { get; private set; }

        public ICommand EmployerSearchCommand { get; private set; }

        public ICommand InsurerSearchCommand { get; private set; }

        /// <summary>
        /// Employers whose name or abbreviation match the text (Employer/Search).
        /// </summary>
        private void OnEmployerSearch(AutoCompleteSearchCommandArgs args)
        {
            // SearchResults.Text(args) gives the query text for the Employer Search call, and the
            // query result is passed with args into EmployerSearchResults.
            SearchResults.Fill(DataQueryService.GetDataItems<Employer>("Employer", "Search", SearchResults.Text(args)), args, EmployerSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // Same pattern as the employer search, with Insurer Search results going into
            // InsurerSearchResults.
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }

        #endregion

        #region Answers

        public DateTime DateSurveyGiven
        {
            get { return dateSurveyGiven; }
            // Like every answer setter below, this runs validation on each change, so error marks
            // appear and clear as the user edits. The rules applied are those of CurrentPage,
            // whichever page the answer belongs to.
            set { dateSurveyGiven = value; RaisePropertyChanged(() => DateSurveyGiven); Validate(); }
        }

        public DateTime? SignatureDate
        {
            get { return signatureDate; }
            // Answered on the signature page, LastPage.
            set { signatureDate = value; RaisePropertyChanged(() => SignatureDate); Validate(); }
        }

        public bool? IsMspPatient
        {
            get { return isMspPatient; }
            set { isMspPatient = value; RaisePropertyChanged(() => IsMspPatient); Validate(); }
        }

        public ReferenceData MedicareSecondaryReason
        {
            get { return medicareSecondaryReason; }
            set { medicareSecondaryReason = value; RaisePropertyChanged(() => MedicareSecondaryReason); Validate(); }
        }

        public bool? IsReasonAge
        {
            get { return isReasonAge; }
            // Part 3 (page 2) is made of the three independent IsReason flags, so more than one
            // can be true; P3EntitledToMedicareBasedOnId reduces them to one code.
            set { isReasonAge = value; RaisePropertyChanged(() => IsReasonAge); Validate(); }
        }

        public bool? IsReasonDisability
        {
            get { return isReasonDisability; }
            set { isReasonDisability = value; RaisePropertyChanged(() => IsReasonDisability); Validate(); }
        }

        public bool? IsReasonEsrd
        {
            get { return isReasonEsrd; }
            set { isReasonEsrd = value; RaisePropertyChanged(() => IsReasonEsrd); Validate(); }
        }

        public bool? P1ReceivingBlBenefits
        {
            get { return p1ReceivingBlBenefits; }
            set { p1ReceivingBlBenefits = value; RaisePropertyChanged(() => P1ReceivingBlBenefits); Validate(); }
        }

        public DateTime? P1DateBlackLungBenefitsBegan
        {
            get { return p1DateBlackLungBenefitsBegan; }
            set { p1DateBlackLungBenefitsBegan = value; RaisePropertyChanged(() => P1DateBlackLungBenefitsBegan); Validate(); }
        }

        public bool? P1ServicesPaidByGovtProgram
        {
            get { return p1ServicesPaidByGovtProgram; }
            set { p1ServicesPaidByGovtProgram = value; RaisePropertyChanged(() => P1ServicesPaidByGovtProgram); Validate(); }
        }

        public bool? P1HasTheDvaAgreedToPay
        {
            get { return p1HasTheDvaAgreedToPay; }
            set { p1HasTheDvaAgreedToPay = value; RaisePropertyChanged(() => P1HasTheDvaAgreedToPay); Validate(); }
        }

        public bool? P1WasThisWorkRelated
        {
            get { return p1WasThisWorkRelated; }
            set { p1WasThisWorkRelated = value; RaisePropertyChanged(() => P1WasThisWorkRelated); Validate(); }
        }

        public DateTime? P1DateOfInjuryIllness
        {
            get { return p1DateOfInjuryIllness; }
            set { p1DateOfInjuryIllness = value; RaisePropertyChanged(() => P1DateOfInjuryIllness); Validate(); }
        }

        public Insurer P1NameOfWorkmansCompPlan
        {
            get { return p1NameOfWorkmansCompPlan; }
            set { p1NameOfWorkmansCompPlan = value; RaisePropertyChanged(() => P1NameOfWorkmansCompPlan); Validate(); }
        }

        public string P1PatientsPolicyOrIdNumber
        {
            get { return p1PatientsPolicyOrIdNumber; }
            set { p1PatientsPolicyOrIdNumber = value; RaisePropertyChanged(() => P1PatientsPolicyOrIdNumber); Validate(); }
        }

        public Employer P1NameOfPatientsEmployer
        {
            get { return p1NameOfPatientsEmployer; }
            set { p1NameOfPatientsEmployer = value; RaisePropertyChanged(() => P1NameOfPatientsEmployer); Validate(); }
        }

        /// <summary>
        /// Part 2 answers (page 1). There is no P3 block of fields because part 3 is the IsReason
        /// flags above.
        /// </summary>
        public bool? P2WasThisNonWorkRelated
        {
            get { return p2WasThisNonWorkRelated; }
            set { p2WasThisNonWorkRelated = value; RaisePropertyChanged(() => P2WasThisNonWorkRelated); Validate(); }
        }

        public DateTime? P2DateOfAccident
        {
            get { return p2DateOfAccident; }
            set { p2DateOfAccident = value; RaisePropertyChanged(() => P2DateOfAccident); Validate(); }
        }

        public Insurer P2NameOfTplInsurer
        {
            get { return p2NameOfTplInsurer; }
            set { p2NameOfTplInsurer = value; RaisePropertyChanged(() => P2NameOfTplInsurer); Validate(); }
        }

        public string P2TplClaimNumber
        {
            get { return p2TplClaimNumber; }
            set { p2TplClaimNumber = value; RaisePropertyChanged(() => P2TplClaimNumber); Validate(); }
        }

        public bool? P2WasAnotherPartyResponsible
        {
            get { return p2WasAnotherPartyResponsible; }
            set { p2WasAnotherPartyResponsible = value; RaisePropertyChanged(() => P2WasAnotherPartyResponsible); Validate(); }
        }

        public Insurer P2ResponsiblePartyInsurer
        {
            get { return p2ResponsiblePartyInsurer; }
            set { p2ResponsiblePartyInsurer = value; RaisePropertyChanged(() => P2ResponsiblePartyInsurer); Validate(); }
        }

        public string P2ResponsiblePartyClaimNumber
        {
            get { return p2ResponsiblePartyClaimNumber; }
            set { p2ResponsiblePartyClaimNumber = value; RaisePropertyChanged(() => P2ResponsiblePartyClaimNumber); Validate(); }
        }

        /// <summary>
        /// Part 4 answers (page 3). The four Ghp flags are separate booleans rather than one
        /// choice, and P4GhpBasedOnSpouseEmp folds them into a single value.
        /// </summary>
        public bool? P4AreYouCurrentlyEmployed
        {
            get { return p4AreYouCurrentlyEmployed; }
            set { p4AreYouCurrentlyEmployed = value; RaisePropertyChanged(() => P4AreYouCurrentlyEmployed); Validate(); }
        }

        public Employer P4PatientsEmployer
        {
            get { return p4PatientsEmployer; }
            set { p4PatientsEmployer = value; RaisePropertyChanged(() => P4PatientsEmployer); Validate(); }
        }

        public DateTime? P4DateOfRetirement
        {
            get { return p4DateOfRetirement; }
            set { p4DateOfRetirement = value; RaisePropertyChanged(() => P4DateOfRetirement); Validate(); }
        }

        public bool? P4IsSpouseCurrentlyEmployed
        {
            get { return p4IsSpouseCurrentlyEmployed; }
            set { p4IsSpouseCurrentlyEmployed = value; RaisePropertyChanged(() => P4IsSpouseCurrentlyEmployed); Validate(); }
        }

        public Employer P4SpousesEmployer
        {
            get { return p4SpousesEmployer; }
            set { p4SpousesEmployer = value; RaisePropertyChanged(() => P4SpousesEmployer); Validate(); }
        }

        public DateTime? P4SpousesDateOfRetirement
        {
            get { return p4SpousesDateOfRetirement; }
            set { p4SpousesDateOfRetirement = value; RaisePropertyChanged(() => P4SpousesDateOfRetirement); Validate(); }
        }

        public bool? P4GhpSelf
        {
            get { return p4GhpSelf; }
            set { p4GhpSelf = value; RaisePropertyChanged(() => P4GhpSelf); Validate(); }
        }

        public bool? P4GhpSpouse
        {
            get { return p4GhpSpouse; }
            set { p4GhpSpouse = value; RaisePropertyChanged(() => P4GhpSpouse); Validate(); }
        }

        public bool? P4GhpBoth
        {
            get { return p4GhpBoth; }
            set { p4GhpBoth = value; RaisePropertyChanged(() => P4GhpBoth); Validate(); }
        }

        public bool? P4GhpNo
        {
            get { return p4GhpNo; }
            set { p4GhpNo = value; RaisePropertyChanged(() => P4GhpNo); Validate(); }
        }

        public bool? P4DoesGhpEmploy20_OrMore
        {
            get { return p4DoesGhpEmploy20_OrMore; }
            set { p4DoesGhpEmploy20_OrMore = value; RaisePropertyChanged(() => P4DoesGhpEmploy20_OrMore); Validate(); }
        }

        public Insurer P4Ghp
        {
            get { return p4Ghp; }
            set { p4Ghp = value; RaisePropertyChanged(() => P4Ghp); Validate(); }
        }

        public string P4PolicyIdNumber
        {
            get { return p4PolicyIdNumber; }
            set { p4PolicyIdNumber = value; RaisePropertyChanged(() => P4PolicyIdNumber); Validate(); }
        }

        public string P4GroupIdNumber
        {
            get { return p4GroupIdNumber; }
            set { p4GroupIdNumber = value; RaisePropertyChanged(() => P4GroupIdNumber); Validate(); }
        }

        public string P4PolicyHolder
        {
            get { return p4PolicyHolder; }
            set { p4PolicyHolder = value; RaisePropertyChanged(() => P4PolicyHolder); Validate(); }
        }

        public ReferenceData P4RelationshipToPatient
        {
            get { return p4RelationshipToPatient; }
            set { p4RelationshipToPatient = value; RaisePropertyChanged(() => P4RelationshipToPatient); Validate(); }
        }

        /// <summary>
        /// Part 5 answers (page 4), laid out like part 4; P5GhpBasedOnMbrEmploy folds its four Ghp
        /// flags.
        /// </summary>
        public bool? P5AreYouCurrentlyEmployed
        {
            get { return p5AreYouCurrentlyEmployed; }
            set { p5AreYouCurrentlyEmployed = value; RaisePropertyChanged(() => P5AreYouCurrentlyEmployed); Validate(); }
        }

        public Employer P5Employer
        {
            get { return p5Employer; }
            set { p5Employer = value; RaisePropertyChanged(() => P5Employer); Validate(); }
        }

        public DateTime? P5DateOfRetirement
        {
            get { return p5DateOfRetirement; }
            set { p5DateOfRetirement = value; RaisePropertyChanged(() => P5DateOfRetirement); Validate(); }
        }

        public DateTime? P5SpousesDateOfRetirement
        {
            get { return p5SpousesDateOfRetirement; }
            set { p5SpousesDateOfRetirement = value; RaisePropertyChanged(() => P5SpousesDateOfRetirement); Validate(); }
        }

        public bool? P5FamilyMbrEmployed
        {
            get { return p5FamilyMbrEmployed; }
            set { p5FamilyMbrEmployed = value; RaisePropertyChanged(() => P5FamilyMbrEmployed); Validate(); }
        }

        public Employer P5FamilyMbrsEmployer
        {
            get { return p5FamilyMbrsEmployer; }
            set { p5FamilyMbrsEmployer = value; RaisePropertyChanged(() => P5FamilyMbrsEmployer); Validate(); }
        }

        public bool? P5GhpSelf
        {
            get { return p5GhpSelf; }
            set { p5GhpSelf = value; RaisePropertyChanged(() => P5GhpSelf); Validate(); }
        }

        public bool? P5GhpSpouse
        {
            get { return p5GhpSpouse; }
            set { p5GhpSpouse = value; RaisePropertyChanged(() => P5GhpSpouse); Validate(); }
        }

        public bool? P5GhpBoth
        {
            get { return p5GhpBoth; }
            set { p5GhpBoth = value; RaisePropertyChanged(() => P5GhpBoth); Validate(); }
        }

        public bool? P5GhpNo
        {
            get { return p5GhpNo; }
            set { p5GhpNo = value; RaisePropertyChanged(() => P5GhpNo); Validate(); }
        }

        public bool? P5GhpEmploys100_OrMore
        {
            get { return p5GhpEmploys100_OrMore; }
            set { p5GhpEmploys100_OrMore = value; RaisePropertyChanged(() => P5GhpEmploys100_OrMore); Validate(); }
        }

        public Insurer P5Ghp
        {
            get { return p5Ghp; }
            set { p5Ghp = value; RaisePropertyChanged(() => P5Ghp); Validate(); }
        }

        public string P5PolicyIdNumber
        {
            get { return p5PolicyIdNumber; }
            set { p5PolicyIdNumber = value; RaisePropertyChanged(() => P5PolicyIdNumber); Validate(); }
        }

        public string P5GroupIdNumber
        {
            get { return p5GroupIdNumber; }
            set { p5GroupIdNumber = value; RaisePropertyChanged(() => P5GroupIdNumber); Validate(); }
        }

        public string P5PolicyHolder
        {
            get { return p5PolicyHolder; }
            set { p5PolicyHolder = value; RaisePropertyChanged(() => P5PolicyHolder); Validate(); }
        }

        public ReferenceData P5RelationshipToPatient
        {
            get { return p5RelationshipToPatient; }
            set { p5RelationshipToPatient = value; RaisePropertyChanged(() => P5RelationshipToPatient); Validate(); }
        }

        /// <summary>
        /// Part 6 answers (page 5). FM takes the place of part 4's Both here, and P6DoYouHaveGhp
        /// folds the four flags.
        /// </summary>
        public bool? P6GhpSelf
        {
            get { return p6GhpSelf; }
            set { p6GhpSelf = value; RaisePropertyChanged(() => P6GhpSelf); Validate(); }
        }

        public bool? P6GhpSpouse
        {
            get { return p6GhpSpouse; }
            set { p6GhpSpouse = value; RaisePropertyChanged(() => P6GhpSpouse); Validate(); }
        }

        public bool? P6GhpFm
        {
            get { return p6GhpFm; }
            set { p6GhpFm = value; RaisePropertyChanged(() => P6GhpFm); Validate(); }
        }

        public bool? P6GhpNo
        {
            get { return p6GhpNo; }
            set { p6GhpNo = value; RaisePropertyChanged(() => P6GhpNo); Validate(); }
        }

        public Insurer P6Ghp
        {
            get { return p6Ghp; }
            set { p6Ghp = value; RaisePropertyChanged(() => P6Ghp); Validate(); }
        }

        public string P6PolicyIdNumber
        {
            get { return p6PolicyIdNumber; }
            set { p6PolicyIdNumber = value; RaisePropertyChanged(() => P6PolicyIdNumber); Validate(); }
        }

        public string P6GroupIdNumber
        {
            get { return p6GroupIdNumber; }
            set { p6GroupIdNumber = value; RaisePropertyChanged(() => P6GroupIdNumber); Validate(); }
        }

        public string P6PolicyHolder
        {
            get { return p6PolicyHolder; }
            set { p6PolicyHolder = value; RaisePropertyChanged(() => P6PolicyHolder); Validate(); }
        }

        public ReferenceData P6RelationshipToPatient
        {
            get { return p6RelationshipToPatient; }
            set { p6RelationshipToPatient = value; RaisePropertyChanged(() => P6RelationshipToPatient); Validate(); }
        }

        public Employer P6Employer
        {
            get { return p6Employer; }
            set { p6Employer = value; RaisePropertyChanged(() => P6Employer); Validate(); }
        }

        public bool? P6RecdKidneyTransplant
        {
            get { return p6RecdKidneyTransplant; }
            set { p6RecdKidneyTransplant = value; RaisePropertyChanged(() => P6RecdKidneyTransplant); Validate(); }
        }

        public DateTime? P6DateOfTransplant
        {
            get { return p6DateOfTransplant; }
            set { p6DateOfTransplant = value; RaisePropertyChanged(() => P6DateOfTransplant); Validate(); }
        }

        public bool? P6RecdMaintDialysisTreat
        {
            get { return p6RecdMaintDialysisTreat; }
            set { p6RecdMaintDialysisTreat = value; RaisePropertyChanged(() => P6RecdMaintDialysisTreat); Validate(); }
        }

        public DateTime? P6DateDialysisBegan
        {
            get { return p6DateDialysisBegan; }
            set { p6DateDialysisBegan = value; RaisePropertyChanged(() => P6DateDialysisBegan); Validate(); }
        }

        public DateTime? P6DateTrainingStarted
        {
            get { return p6DateTrainingStarted; }
            set { p6DateTrainingStarted = value; RaisePropertyChanged(() => P6DateTrainingStarted); Validate(); }
        }

        public bool? P6Within30MonthPeriod
        {
            get { return p6Within30MonthPeriod; }
            set { p6Within30MonthPeriod = value; RaisePropertyChanged(() => P6Within30MonthPeriod); Validate(); }
        }

        public bool? P6McrBasedOnAgeEsrdDisabil
        {
            get { return p6McrBasedOnAgeEsrdDisabil; }
            set { p6McrBasedOnAgeEsrdDisabil = value; RaisePropertyChanged(() => P6McrBasedOnAgeEsrdDisabil); Validate(); }
        }

        public bool? P6InitEntitlementToMcr
        {
            get { return p6InitEntitlementToMcr; }
            set { p6InitEntitlementToMcr = value; RaisePropertyChanged(() => P6InitEntitlementToMcr); Validate(); }
        }

        public bool? P6WorkAgedOrDisabApply
        {
            get { return p6WorkAgedOrDisabApply; }
            set { p6WorkAgedOrDisabApply = value; RaisePropertyChanged(() => P6WorkAgedOrDisabApply); Validate(); }
        }
        #endregion

        #region Answers as the server records them

        /// <summary>
        /// Part III as one code (EntitledToMedicareBasedOn): end stage renal disease "3" before age
        /// "1" before disability "2"; null while none is checked.
        /// </summary>
        public string P3EntitledToMedicareBasedOnId
        {
            // The checks run in order and the first true one wins, and a false flag counts the
            // same as null. Example: ESRD and age both checked give "3", age and disability give
            // "1", and disability alone gives "2".
            get { return IsReasonEsrd == true ? "3" : IsReasonAge == true ? "1" : IsReasonDisability == true ? "2" : null; }
        }

        /// <summary>
        /// Part IV: the group health plan is based on the spouse's employment when Spouse or Both is
        /// checked, not when only Self or No is; null while none is.
        /// </summary>
        public bool? P4GhpBasedOnSpouseEmp
        {
            // Spouse or Both outranks Self or No. Example: Self and Spouse both true give true,
            // Self alone or No alone gives false, and nothing checked gives null. Like the other
            // derived values here, this one has no field and raises no change notice of its own.
            get { return P4GhpSpouse == true || P4GhpBoth == true ? true : P4GhpSelf == true || P4GhpNo == true ? false : (bool?)null; }
        }

        /// <summary>
        /// Part V: the plan is based on a family member's (the spouse's) employment, as in part IV.
        /// </summary>
        public bool? P5GhpBasedOnMbrEmploy
        {
            // Example: Both true gives true whatever Self or No hold; Self alone gives false;
            // nothing checked gives null.
            get { return P5GhpSpouse == true || P5GhpBoth == true ? true : P5GhpSelf == true || P5GhpNo == true ? false : (bool?)null; }
        }

        /// <summary>
        /// Part VI: the patient has a group health plan when Self, Spouse or FM is checked, none when
        /// No is; null while nothing is.
        /// </summary>
        public bool? P6DoYouHaveGhp
        {
            // Any of Self, Spouse or FM gives true even when No is also checked; No alone gives
            // false.
            get { return P6GhpSelf == true || P6GhpSpouse == true || P6GhpFm == true ? true : P6GhpNo == true ? false : (bool?)null; }
        }

        #endregion

        public override string ToString()
        {
            // This text is also the title passed to RaiseErrorNotification when saving fails.
            return "MSP Questionnaire";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // CombineLatest emits only after both sources have produced a value, so the two lists
            // are assigned together and dirty tracking starts only after both are in place. If
            // either source emits again, the lists are assigned again and BeginDirtyTracking is
            // called again.
            Observable.CombineLatest(Ref.Relationship, Ref.MedicareSecondaryReason, (r, m) => new { r, m })
                .Subscribe(lists =>
                {
                    Relationships = lists.r;
                    MedicareSecondaryReasons = lists.m;
                    BeginDirtyTracking();
                });
        }

        /// <summary>
        /// Sends the questionnaire; the patient goes back to the Medicare screen when it is recorded.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // This final check uses the rules for CurrentPage; while it fails, the method returns
            // before any message is built or sent.
            if (!Validate())
            {
                return;
            }

            // The patient and the signed-in user who completed the form are set here; Mapper.Map
            // then fills this same message instance from this view model, using AutoMapper's map
            // between the two types.
            var message = new AddMspPatient { PatientId = PatientId, WhoCompletedTheFormId = AppContext.CurrentUser.Id };
            Mapper.Map(this, message);

            // Only one message is sent, so only the first response is read.
            MessageService.Execute(new IMessage[] { message }).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // Publishes that this patient's MSP alternate-resource data changed. KeepAlive
                    // set to false lets the Prism region drop this view once GoBack leaves it, so
                    // reopening starts a fresh questionnaire.
                    EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.MSP));
                    KeepAlive = false;
                    GoBack();
                }
                else
                {
                    // The response code is the key into PatientInsuranceErrorStrings; a code with
                    // no entry there gives a null message text.
                    RaiseErrorNotification(ToString(), PatientInsuranceErrorStrings.ResourceManager.GetString(res[0].ResponseCode), null);
                }

                // Signalled after either outcome, so whatever waits on the save command's
                // completion is released whether the save succeeded or not.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }
    }
}
