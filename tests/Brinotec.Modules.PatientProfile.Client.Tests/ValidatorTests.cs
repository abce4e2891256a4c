/*
 * Calls each FluentValidation validator of the patient profile module directly on a filled-in view
 * model. Each test compares either the names of the failing properties or the error messages.
 * Failed drops repeated names but keeps the order in which the validator reports them, and many
 * tests assert that order exactly rather than sorting. ValidRegistration gives a registration with
 * no errors, and each registration test breaks or restores single fields of it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Validators;
using Brinotec.Modules.PatientProfile.ViewModels;
using FluentValidation;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Client.Tests
{
    /// <summary>
    /// The module's validators, called as the edit screens call them; the view models only carry
    /// the values (their own Validate needs the WPF dispatcher).
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// A property that breaks two rules is listed once, at its first position. A valid model
        /// gives an empty array.
        /// </summary>
        private static string[] Failed<T>(IValidator validator, T viewModel)
        {
            return validator.Validate(viewModel).Errors.Select(e => e.PropertyName).Distinct().ToArray();
        }

        /// <summary>
        /// Keeps every message, repeats included, for tests that check a rule by its wording.
        /// </summary>
        private static string[] Messages<T>(IValidator validator, T viewModel)
        {
            return validator.Validate(viewModel).Errors.Select(e => e.ErrorMessage).ToArray();
        }

        /// <summary>
        /// Passes with no errors and selects no race. RaceList ties each race Id to a code; the
        /// race tests select rows by these Ids, and Id "2" is the one the unknown-race rule reacts
        /// to.
        /// </summary>
        private static RegisterPatientViewModel ValidRegistration()
        {
            var vm = new RegisterPatientViewModel
            {
                FirstName = "JOHN", LastName = "SMITH", SocialSecurityNumber = "123-45-6789", HealthRecordNumber = "12345",
                DateOfBirth = new DateTime(1980, 5, 1), GenderId = "M", MaritalStatusId = "1", EligibilityStatusId = "D", BeneficiaryId = "6",
                PrimaryLanguage = new Languages { ID = "144", Name = "ENGLISH" }, CurrentCommunity = new Community { ID = 1, Name = "TOWN" },
                PresentCommunityjoiningDate = new DateTime(2000, 1, 1),
            };
            vm.RaceList = new List<ReferenceData> { new ReferenceData { Id = "1", Code = "2106-3" }, new ReferenceData { Id = "2", Code = "9999-4" }, new ReferenceData { Id = "3", Code = "1002-5" } };
            vm.EthnicityList = new List<ReferenceData> { new ReferenceData { Id = "1", Code = "2186-5" } };
            return vm;
        }

        [Fact]
        public void RegisterPatientAcceptsACompleteRegistration()
        {
            Assert.Empty(Failed(new RegisterPatientViewModelValidator(), ValidRegistration()));
        }

        [Fact]
        public void RegisterPatientNeedsAnSsnOrAReasonForNone()
        {
            var vm = ValidRegistration();
            vm.SocialSecurityNumber = null;
            // With no SSN, both the number and the reason fail. A reason alone then satisfies the
            // rule. A number shaped like this one is still rejected even while a reason is set.
            Assert.Equal(new[] { "SocialSecurityNumber", "ReasonForNoSsnId" }, Failed(new RegisterPatientViewModelValidator(), vm));
            vm.ReasonForNoSsnId = "1";
            Assert.Empty(Failed(new RegisterPatientViewModelValidator(), vm));
            vm.SocialSecurityNumber = "666-12-3456";
            Assert.Contains("SocialSecurityNumber", Failed(new RegisterPatientViewModelValidator(), vm));
        }

        [Fact]
        public void RegisterPatientChecksHrnFormatAndNativeBloodQuantum()
        {
            var vm = ValidRegistration();
            vm.HealthRecordNumber = "A12345";
            // BeneficiaryId "1" makes the empty IndianBloodQuantum fail, and an HRN starting with
            // a letter other than T fails.
            vm.BeneficiaryId = "1";
            var failed = Failed(new RegisterPatientViewModelValidator(), vm);
            Assert.Contains("HealthRecordNumber", failed);
            Assert.Contains("IndianBloodQuantum", failed);
            // A T prefix is accepted. With a tribe chosen and a blood quantum of 1/2, which is not
            // below the tribe quantum of 1/4, every rule passes.
            vm.HealthRecordNumber = "T12345";
            vm.SelectedTribe = new Tribe { ID = "7" };
            vm.IndianBloodQuantum = "1/2";
            vm.TribeQuantum = "1/4";
            Assert.Empty(Failed(new RegisterPatientViewModelValidator(), vm));
        }

        [Fact]
        public void RegisterPatientRejectsUnknownRaceWithAnotherAndRepeatedRaces()
        {
            var vm = ValidRegistration();
            // Race Id "2" next to any other race gives the unknown-race message. Two rows with the
            // same Id give the repeat message instead.
            vm.SelectedRaceList = new ObservableCollection<RaceInformation> { new RaceInformation { RaceId = "2" }, new RaceInformation { RaceId = "1" } };
            Assert.Contains("If race is unknown or declined to answer, no other race can be selected.", Messages(new RegisterPatientViewModelValidator(), vm));
            vm.SelectedRaceList = new ObservableCollection<RaceInformation> { new RaceInformation { RaceId = "1" }, new RaceInformation { RaceId = "1" } };
            Assert.Contains("You cannot have the same race listed more than once.", Messages(new RegisterPatientViewModelValidator(), vm));
        }

        [Fact]
        public void RegisterPatientRequiresRaceOnlyWhenTheSiteSaysSo()
        {
            var vm = ValidRegistration();
            var validator = new RegisterPatientViewModelValidator();
            // Without site settings, race is optional.
            Assert.Empty(Failed(validator, vm));
            // Rules can be added after construction from site settings. The field is named "Race "
            // with a trailing space, and the test expects race to become required anyway.
            validator.AddRequiredRules(new[]
            {
                new MandatoryFieldsSite { SiteRequiredFileName = "PATIENT", RequiredFieldName = new List<RequiredFieldName> { new RequiredFieldName { RequiredField = "Race ", Required = true } } }
            });
            Assert.Contains("Race is a required field.", Messages(validator, vm));
        }

        /// <summary>
        /// Expected failures for each pair. A blood quantum below the tribe quantum fails both
        /// fields, as 1/4 against 1/2 does. UNK and 3/2 fail only the blood field. FULL with NONE
        /// passes. An empty blood quantum leaves only the tribe text HALF failing.
        /// </summary>
        [Theory]
        [InlineData("1/2", "1/4", new string[0])]
        [InlineData("1/4", "1/2", new[] { "IndianBloodQuantum", "TribeQuantum" })]
        [InlineData("UNK", "1/2", new[] { "IndianBloodQuantum" })]
        [InlineData("3/2", "1/2", new[] { "IndianBloodQuantum" })]
        [InlineData("FULL", "NONE", new string[0])]
        [InlineData("", "HALF", new[] { "TribeQuantum" })]
        public void TribalQuantumsCompareBloodAndTribe(string blood, string tribe, string[] failed)
        {
            var vm = new TribalEditViewModel { OtherTribe = new Tribe { ID = "7" }, IndianBloodQuantum = blood, TribeQuantum = tribe };
            // Both sides are sorted, because only which properties fail matters here.
            Assert.Equal(failed.OrderBy(x => x), Failed(new TribalEditViewModelValidator(), vm).OrderBy(x => x));
        }

        [Fact]
        public void TribalNeedsATribe()
        {
            // An empty view model must at least fail on OtherTribe; other failures are not
            // checked.
            Assert.Contains("OtherTribe", Failed(new TribalEditViewModelValidator(), new TribalEditViewModel()));
        }

        /// <summary>
        /// 3/2 is above one and HALF is not a fraction, so both fail. UNK is accepted for another
        /// tribe.
        /// </summary>
        [Theory]
        [InlineData("3/2", true)]
        [InlineData("UNK", false)]
        [InlineData("HALF", true)]
        public void OtherTribeQuantumIsAFractionUpToOne(string quantum, bool fails)
        {
            var vm = new AddOtherTribeViewModel { OtherTribe = new Tribe { ID = "7" }, TribeQuantum = quantum };
            Assert.Equal(fails, Failed(new AddOtherTribeViewModelValidator(), vm).Contains("TribeQuantum"));
        }

        [Fact]
        public void VeteranServiceDatesAreOrderedAndInRange()
        {
            var vm = new VeteranEditViewModel { ServiceEntryDate = new DateTime(1990, 1, 1), ServiceSeparationDate = new DateTime(1980, 1, 1), ClaimNumber = "123456" };
            // An entry date after the separation date fails on the entry date. The six-digit claim
            // number fails as well.
            Assert.Equal(new[] { "ClaimNumber", "ServiceEntryDate" }, Failed(new VeteranEditViewModelValidator(), vm).OrderBy(x => x));
            // A card copy date after today fails on its own; an otherwise empty veteran model
            // raises nothing else.
            vm = new VeteranEditViewModel { DateVaCardCopyObtained = DateTime.Today.AddDays(1) };
            Assert.Equal(new[] { "DateVaCardCopyObtained" }, Failed(new VeteranEditViewModelValidator(), vm));
        }

        [Fact]
        public void NppNeedsTheReceivedDateAndAReasonWithoutAcknowledgement()
        {
            var vm = new NppEditViewModel { ReceivedByPatient = true, AcknowledgementSigned = false };
            // Received but not acknowledged needs both the date and a reason, reported in that
            // order. With a date and a signed acknowledgement, nothing fails.
            Assert.Equal(new[] { "ReceivedDate", "Reason" }, Failed(new NppEditViewModelValidator(), vm));
            vm = new NppEditViewModel { ReceivedByPatient = true, ReceivedDate = DateTime.Today, AcknowledgementSigned = true };
            Assert.Empty(Failed(new NppEditViewModelValidator(), vm));
        }

        [Fact]
        public void AddressNeedsStreetCommunityAndAPastJoiningDate()
        {
            var vm = new AddressEditViewModel { ZipCode = "1234", CommunityJoiningDate = DateTime.Today.AddDays(1) };
            // A four-digit ZIP and a joining date of tomorrow fail, along with the missing street
            // and community. A nine-digit ZIP and a joining date of today pass.
            Assert.Equal(new[] { "CommunityJoiningDate", "CurrentCommunity", "StreetLine1", "ZipCode" }, Failed(new AddressEditViewModelValidator(), vm).OrderBy(x => x));
            vm = new AddressEditViewModel { StreetLine1 = "1 MAIN ST", ZipCode = "123456789", CurrentCommunity = new Community { ID = 1 }, CommunityJoiningDate = DateTime.Today };
            Assert.Empty(Failed(new AddressEditViewModelValidator(), vm));
        }

        /// <summary>
        /// LAST,FIRST with one middle part passes. A name without a comma, one with a leading digit
        /// and two middle parts, and an empty name all fail. The next of kin and emergency contact
        /// validators must agree on every case.
        /// </summary>
        [Theory]
        [InlineData("SMITH,JOHN A", false)]
        [InlineData("JOHN SMITH", true)]
        [InlineData("9SMITH,JOHN A B", true)]
        [InlineData("", true)]
        public void ContactNamesAreLastCommaFirst(string name, bool fails)
        {
            Assert.Equal(fails, Failed(new NextOfKinEditViewModelValidator(), new NextOfKinEditViewModel { Name = name }).Contains("Name"));
            Assert.Equal(fails, Failed(new EmergencyContactEditViewModelValidator(), new EmergencyContactEditViewModel { Name = name }).Contains("Name"));
        }

        [Fact]
        public void NotesAreRequired()
        {
            // Whitespace alone counts as no notes.
            Assert.Equal(new[] { "Notes" }, Failed(new NotesEditViewModelValidator(), new NotesEditViewModel { Notes = " " }));
        }

        [Fact]
        public void LegalDocumentEndsAfterItTakesEffect()
        {
            // An end date one day before the effective date fails; effective and entry dates on
            // the same day are allowed.
            var vm = new AddLegalDocumentViewModel { LegalDocumentId = 3, DateAddedToFile = DateTime.Today, EffectiveDate = DateTime.Today, EndDate = DateTime.Today.AddDays(-1) };
            Assert.Equal(new[] { "EndDate" }, Failed(new AddLegalDocumentViewModelValidator(), vm));
        }

        [Fact]
        public void NamesOfAliasesAndLegalNamesHaveNoDigits()
        {
            // A digit fails only the name it appears in, for both aliases and legal names.
            Assert.Equal(new[] { "FirstName" }, Failed(new AddAliasViewModelValidator(), new AddAliasViewModel { FirstName = "J0HN", LastName = "SMITH" }));
            var legalName = new AddLegalNameViewModel { FirstName = "JOHN", LastName = "SM1TH", DateChanged = DateTime.Today, ProofProvidedId = 2 };
            Assert.Equal(new[] { "LastName" }, Failed(new AddLegalNameViewModelValidator(), legalName));
        }

        [Fact]
        public void AdvanceDirectiveNeedsATypeWhenThereIsOne()
        {
            // A directive that is present needs TypeId; with Directive false, no type is asked
            // for.
            Assert.Equal(new[] { "TypeId" }, Failed(new AddAdvanceDirectiveViewModelValidator(), new AddAdvanceDirectiveViewModel { DateOfEntry = DateTime.Today, Directive = true }));
            Assert.Empty(Failed(new AddAdvanceDirectiveViewModelValidator(), new AddAdvanceDirectiveViewModel { DateOfEntry = DateTime.Today, Directive = false }));
        }

        [Theory]
        [InlineData("T12345", false)]
        [InlineData("1234567", true)]
        public void HealthRecordNumbersHaveSixDigitsOrATemporaryT(string number, bool fails)
        {
            // T followed by five digits passes and seven digits fail, counted as any failure at
            // all.
            Assert.Equal(fails, Failed(new ChangeHrnViewModelValidator(), new ChangeHrnViewModel { RecordNumber = number }).Any());
        }

        [Fact]
        public void DeathInfoNeedsADateUnlessItIsCleared()
        {
            var vm = new DeathInfoEditViewModel();
            // The date of death is required until IsClearingDeathInfo is set.
            Assert.Equal(new[] { "DateOfDeath" }, Failed(new DeathInfoEditViewModelValidator(), vm));
            vm.IsClearingDeathInfo = true;
            Assert.Empty(Failed(new DeathInfoEditViewModelValidator(), vm));
        }

        [Fact]
        public void MigrantAndHomelessTypesFollowAYesStatus()
        {
            // A "Y" migrant status needs a type, while an "N" homeless status needs none. With
            // both sections hidden, nothing is required, not even the question dates.
            var vm = new MigrantEditViewModel { DisplayMigrant = true, DisplayHomeless = true, MigrantWorkerStatusId = "Y", HomelessStatusId = "N", MigrantWorkerQuestionDate = DateTime.Today, HomelessStatusQuestionDate = DateTime.Today };
            Assert.Equal(new[] { "MigrantWorkerTypeId" }, Failed(new MigrantEditViewModelValidator(), vm));
            Assert.Empty(Failed(new MigrantEditViewModelValidator(), new MigrantEditViewModel { DisplayMigrant = false, DisplayHomeless = false }));
        }

        [Fact]
        public void FlagAssignmentNeedsItsFlagKindAndAReasonWhenChanged()
        {
            // A national flag needs NationalFlagId, and changing an existing assignment needs
            // HistoryComments. A new local assignment instead needs SelectedFlag, in place of
            // both.
            var vm = new PatientFlagsEditViewModel { IsNationalFlag = true, IsNewAssignment = false, ReviewDate = DateTime.Today, SelectedPerson = new Person(), AssignmentNarrative = "TEXT" };
            Assert.Equal(new[] { "NationalFlagId", "HistoryComments" }, Failed(new PatientFlagsEditViewModelValidator(), vm));
            vm.IsNationalFlag = false;
            vm.IsNewAssignment = true;
            Assert.Equal(new[] { "SelectedFlag" }, Failed(new PatientFlagsEditViewModelValidator(), vm));
        }

        [Fact]
        public void LocalFlagNeedsAReasonOnlyWhenEdited()
        {
            // ReasonForEdit is required only when an existing local flag is edited.
            var vm = new PrfLocalFlagMaintenanceItemEditViewModel { Name = "FLAG", TypeId = "1", IsNewLocalFlag = false };
            Assert.Equal(new[] { "ReasonForEdit" }, Failed(new PrfLocalFlagMaintenanceItemEditViewModelValidator(), vm));
            vm.IsNewLocalFlag = true;
            Assert.Empty(Failed(new PrfLocalFlagMaintenanceItemEditViewModelValidator(), vm));
        }

        [Fact]
        public void PhrAccessDatesArePairedUniqueAndNotInTheFuture()
        {
            // Three failures in this order: PhrAccessId is missing, the handout date is already in
            // the history, and the access date is tomorrow.
            var vm = new PhrAccessViewModel { PhrAccessDate = DateTime.Today.AddDays(1), PhrHandoutDate = new DateTime(2020, 1, 1) };
            vm.PhrHandoutHistory = new List<PhrHandout> { new PhrHandout { PhrHandoutDate = new DateTime(2020, 1, 1) } };
            Assert.Equal(new[] { "PhrAccessId", "PhrHandoutDate", "PhrAccessDate" }, Failed(new PhrAccessViewModelValidator(), vm));
        }

        [Fact]
        public void RhiOfficialIsLastCommaFirst()
        {
            // ApprovingOfficial is held to the LAST,FIRST form of the contact names.
            var vm = new RhiEditViewModel { StatusId = "A", ApprovingOfficial = "JOHN SMITH" };
            Assert.Equal(new[] { "ApprovingOfficial" }, Failed(new RhiEditViewModelValidator(), vm));
        }

        [Fact]
        public void SogiNeedsTheDocumentOfALegalSexAndTheOtherTexts()
        {
            // A legal sex needs its document and effective date, and IsOtherGI needs the GIOther
            // text.
            var vm = new SogiEditViewModel { LegalSexId = "F", IsOtherGI = true };
            Assert.Equal(new[] { "LegalDocumentId", "EffectiveDateLS", "GIOther" }, Failed(new SogiEditViewModelValidator(), vm));
        }

        [Fact]
        public void InternetAccessNeedsWhereFromWhenTheAnswerIsYes()
        {
            var vm = new InternetAccessEditViewModel { InternetAccessQuestionCanYouAccessTheInternet = true };
            // The failure is reported under the view model's EntityErrorIdentifier, not a fixed
            // property name.
            Assert.Contains(vm.EntityErrorIdentifier, Failed(new InternetAccessEditViewModelValidator(), vm));
            vm.InternetAccessQuestionCanYouAccessTheInternet = false;
            Assert.Empty(Failed(new InternetAccessEditViewModelValidator(), vm));
        }

        [Fact]
        public void FamilyNamesAndEmailsAreChecked()
        {
            // A father's name without a comma and a malformed email each fail, in this order.
            var vm = new FamilyEditViewModel { FathersName = "JOHN SMITH", MothersEmailAddress = "NOT AN EMAIL" };
            Assert.Equal(new[] { "FathersName", "MothersEmailAddress" }, Failed(new FamilyEditViewModelValidator(), vm));
        }

        [Fact]
        public void PersonalDetailNeedsSexEligibilityAndAnEmploymentStatusForAnEmployer()
        {
            // An employer with no employment status fails, and sex and eligibility status are
            // required too.
            var vm = new PersonalDetailEditViewModel { SSN = "123456789", PatientsDateOfBirth = new DateTime(1980, 1, 1), BeneficiaryId = "6", PatientEmployer = new Employer() };
            Assert.Equal(new[] { "SexId", "EligibilityStatusId", "EmploymentStatusId" }, Failed(new PersonalDetailEditViewModelValidator(), vm));
        }

        [Fact]
        public void TableMaintenanceEditorsRequireTheirNames()
        {
            // The maintenance and popup editors of each table must apply the same rules. A
            // two-letter description fails along with the missing Type, and a three-digit phone
            // fails along with the missing name.
            Assert.Equal(new[] { "ModifierDescription", "Type" }, Failed(new EligibilityModifiersMaintenanceItemEditViewModelValidator(), new EligibilityModifiersMaintenanceItemEditViewModel { ModifierDescription = "AB" }));
            Assert.Equal(new[] { "ModifierDescription", "Type" }, Failed(new EligibilityModifiersPopupEditViewModelValidator(), new EligibilityModifiersPopupEditViewModel { ModifierDescription = "AB" }));
            Assert.Equal(new[] { "Name", "Phone" }, Failed(new EmployerMaintenanceItemEditViewModelValidator(), new EmployerMaintenanceItemEditViewModel { Phone = "123" }));
            Assert.Equal(new[] { "Name", "Phone" }, Failed(new EmployerPopupEditViewModelValidator(), new EmployerPopupEditViewModel { Phone = "123" }));
        }
    }
}
