/*
 * Runs the insurance module's FluentValidation validators directly against view models. Each test
 * sets some values, validates, and compares either the failing property names (Failed) or the
 * error messages (Messages) with what the rules require. It then changes values to show each rule
 * being satisfied. View models whose constructors would start validating through the dispatcher
 * are made by Blank without any constructor, so the test itself sets every value the validator
 * reads, such as MinDate and TodayDate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Validators;
using Brinotec.Modules.PatientInsurance.ViewModels;
using FluentValidation;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Client.Tests
{
    /// <summary>
    /// The module's validators, called as the edit screens call them; the view models only carry
    /// the values (their own Validate needs the WPF dispatcher once it finds an error).
    /// </summary>
    public class ValidatorTests
    {
        /// <summary>
        /// All relative dates in these tests derive from this one value, so they agree with each
        /// other within a run.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        private static string[] Failed<T>(IValidator validator, T viewModel)
        {
            // Distinct keeps each property once, at its first failure, even when several of its
            // rules fail. Tests compare whole arrays, so that order matters.
            return validator.Validate(viewModel).Errors.Select(e => e.PropertyName).Distinct().ToArray();
        }

        private static string[] Messages<T>(IValidator validator, T viewModel)
        {
            // Every error is kept, duplicates included, in failure order.
            return validator.Validate(viewModel).Errors.Select(e => e.ErrorMessage).ToArray();
        }

        /// <summary>
        /// A view model whose constructor starts dirty tracking (every setter would then validate
        /// through the dispatcher) is made without it: its setters only hold the values.
        /// </summary>
        private static T Blank<T>()
        {
            // GetUninitializedObject runs no constructor and no field initializer, so every field
            // starts null or zero until the test sets it.
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        [Fact]
        public void MspQuestionaireNeedsAReasonForMedicareOnPartThreeOnly()
        {
            // Page 0 asks nothing. On page 2, all three reasons fail together until any one of
            // them is true.
            var vm = new MspQuestionaireViewModel { CurrentPage = 0 };
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.CurrentPage = 2;
            Assert.Equal(new[] { "IsReasonAge", "IsReasonDisability", "IsReasonEsrd" }, Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.IsReasonDisability = true;
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
        }

        [Fact]
        public void MspQuestionaireSignatureFollowsTheSurveyOnTheLastPage()
        {
            // Before the last page, the signature is not checked even though it falls a day before
            // the survey.
            var vm = new MspQuestionaireViewModel { CurrentPage = 5, DateSurveyGiven = Today, SignatureDate = Today.AddDays(-1) };
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.CurrentPage = MspQuestionaireViewModel.LastPage;
            Assert.Equal(new[] { "SignatureDate" }, Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.SignatureDate = Today.AddDays(1);
            // The message includes a short date formatted in the current culture, so the expected
            // text is built with the same formatting.
            Assert.Equal(new[] { "Value should be earlier than " + Today.AddDays(1).ToShortDateString() + "." }, Messages(new MspQuestionaireViewModelValidator(), vm));
            vm.SignatureDate = Today;
            // A signature on the survey day itself passes.
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
        }

        [Fact]
        public void MspQuestionaireAsksPartOneDetailsOnlyForItsYesAnswers()
        {
            var vm = new MspQuestionaireViewModel { P1PatientsPolicyOrIdNumber = "AB" };
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.P1ReceivingBlBenefits = true;
            vm.P1WasThisWorkRelated = true;
            // With both yes answers set, the missing start date and the two-character number fail.
            // A date and a three-character number clear both.
            Assert.Equal(new[] { "P1DateBlackLungBenefitsBegan", "P1PatientsPolicyOrIdNumber" }, Failed(new MspQuestionaireViewModelValidator(), vm));
            vm.P1DateBlackLungBenefitsBegan = new DateTime(2000, 1, 1);
            vm.P1PatientsPolicyOrIdNumber = "ABC";
            Assert.Empty(Failed(new MspQuestionaireViewModelValidator(), vm));
        }

        [Fact]
        public void MspShortSurveyIsSignedOnOrAfterItWasGivenAndNotLater()
        {
            var vm = Blank<MspShortSurveyViewModel>();
            // These bounds would otherwise stay at the default date, because Blank skips the
            // constructor.
            vm.MinDate = new DateTime(1870, 12, 31);
            vm.TodayDate = Today;
            vm.DateSurveyGiven = Today;
            vm.SignatureDate = Today;
            Assert.Empty(Failed(new MspShortSurveyViewModelValidator(), vm));
            vm.SignatureDate = Today.AddDays(-1);
            // A signature a day before the survey fails with a message naming the survey field.
            Assert.Equal(new[] { "Value should be later than Date Survey Was Given." }, Messages(new MspShortSurveyViewModelValidator(), vm));
            vm.SignatureDate = null;
            // With no signature, a survey given tomorrow is the only failure.
            vm.DateSurveyGiven = Today.AddDays(1);
            Assert.Equal(new[] { "DateSurveyGiven" }, Failed(new MspShortSurveyViewModelValidator(), vm));
        }

        [Fact]
        public void AobRoiNeedsOneOfTheTwoDates()
        {
            var vm = new AobRoiEditViewModel();
            // Both dates fail while both are empty, and setting the ROI date alone clears both
            // errors.
            Assert.Equal(new[] { "AobDate", "RoiDate" }, Failed(new AobRoiEditViewModelValidator(), vm));
            vm.RoiDate = Today;
            Assert.Empty(Failed(new AobRoiEditViewModelValidator(), vm));
        }

        [Fact]
        public void SequenceValidatorIsBuiltUnderADayFirstCulture()
        {
            // The culture is changed only on this thread and restored in finally, so later tests
            // keep the culture they started with.
            var thread = System.Threading.Thread.CurrentThread;
            var culture = thread.CurrentCulture;
            thread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                // The validator is constructed under the day-first culture. The early priority
                // date must still be the only failure once a category is set.
                var vm = new ResourceSequenceEditViewModel { CategoryId = "M", EffectiveDateOfPriority = new DateTime(1870, 12, 31) };
                Assert.Equal(new[] { "EffectiveDateOfPriority" }, Failed(new ResourceSequenceEditViewModelValidator(), vm));
            }
            finally
            {
                thread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MedicareEligibilityChecksItsPeriodAndThePlanOfPartD()
        {
            var vm = Blank<MedicareEligibilityViewModel>();
            vm.MinDate = new DateTime(1870, 12, 31);
            vm.TodayDate = Today;
            // Eligibility dates must fall between these two bounds; the upper one is two years
            // after today here.
            vm.MinEligibilityDate = new DateTime(1960, 1, 1);
            vm.MaxEligibilityDate = Today.AddYears(2);
            vm.CoverageType = "A";
            vm.StartDate = new DateTime(2020, 1, 1);
            Assert.Empty(Failed(new MedicareEligibilityValidator(), vm));
            vm.EndDate = new DateTime(2019, 1, 1);
            vm.IsDCoverageType = true;
            // An end before the start fails EndDate, and Part D coverage without a plan fails
            // Plan, which is reported first.
            Assert.Equal(new[] { "Plan", "EndDate" }, Failed(new MedicareEligibilityValidator(), vm));
            vm.EndDate = null;
            vm.Plan = new Insurer { ID = 1 };
            vm.StartDate = new DateTime(1950, 1, 1);
            // With a plan and no end date, a start before MinEligibilityDate is the only failure.
            Assert.Equal(new[] { "StartDate" }, Failed(new MedicareEligibilityValidator(), vm));
        }

        [Fact]
        public void MedicaidEligibilityRefusesARepeatedOrOverlappingStart()
        {
            var vm = new MedicaidEligibilityViewModel
            {
                StartDate = new DateTime(2020, 3, 1),
                CoverageType = "F",
                MedicaidEligibility = new MedicaidEligibility(),
                MedicaidEligibilities = new List<MedicaidEligibility> { new MedicaidEligibility { ID = "1", StartDate = new DateTime(2020, 3, 1), CoverageType = "F" } },
            };
            // A start equal to the existing entry's gives only the already-exists message, not the
            // overlap message as well.
            Assert.Equal(new[] { "Eligibility Date already exists." }, Messages(new MedicaidEligibilityValidator(), vm));
            // Moved two months earlier with no end, the existing entry runs through the new start,
            // which is reported as an overlap.
            vm.MedicaidEligibilities[0].StartDate = new DateTime(2020, 1, 1);
            Assert.Equal(new[] { "You have entered a coverage date range which overlaps with another already." }, Messages(new MedicaidEligibilityValidator(), vm));
            vm.MedicaidEligibilities[0].EndDate = new DateTime(2020, 2, 1);
            // Ending the existing entry before the new start clears the error.
            Assert.Empty(Failed(new MedicaidEligibilityValidator(), vm));
        }

        [Fact]
        public void MedicaidEligibilityRefusesAPeriodThatStartsBeforeAnotherAndRunsIntoIt()
        {
            var vm = new MedicaidEligibilityViewModel
            {
                StartDate = new DateTime(2020, 1, 1),
                EndDate = new DateTime(2020, 6, 1),
                CoverageType = "F",
                MedicaidEligibility = new MedicaidEligibility(),
                MedicaidEligibilities = new List<MedicaidEligibility> { new MedicaidEligibility { ID = "1", StartDate = new DateTime(2020, 3, 1), CoverageType = "F" } },
            };
            // Neither start repeats, but the new period starts first and runs past the existing
            // start, so it overlaps.
            Assert.Equal(new[] { "You have entered a coverage date range which overlaps with another already." }, Messages(new MedicaidEligibilityValidator(), vm));
        }

        [Fact]
        public void InsurerNeedsNameStatusAndTypeAndAFullZip()
        {
            var vm = new InsuranceMaintenanceItemEditViewModel();
            Assert.Equal(new[] { "Name", "StatusId", "InsurerTypeId" }, Failed(new InsuranceMaintenanceItemEditViewModelValidator(), vm));
            vm.Name = "BLUE SHIELD";
            vm.StatusId = "A";
            vm.InsurerTypeId = "1";
            vm.Zip = "853";
            // A zip of three digits fails, and five digits pass.
            Assert.Equal(new[] { "Zip" }, Failed(new InsuranceMaintenanceItemEditViewModelValidator(), vm));
            vm.Zip = "85301";
            Assert.Empty(Failed(new InsuranceMaintenanceItemEditViewModelValidator(), vm));
        }

        [Fact]
        public void GuarantorNeedsAnEligibilityAndTheSiteRequiredFields()
        {
            var vm = new GuarantorEditViewModel { PoNumber = "PO123", DateOfBirth = new DateTime(1970, 1, 1) };
            // With no eligibility, the error is keyed on the whole entity through
            // EntityErrorIdentifier, not on a property.
            Assert.Equal(new[] { vm.EntityErrorIdentifier }, Failed(new GuarantorEditViewModelValidator(), vm));
            vm.Eligibilities.Add(new GuarantorEligibility { StartDate = Today });
            Assert.Empty(Failed(new GuarantorEditViewModelValidator(), vm));
            var validator = new GuarantorEditViewModelValidator();
            // A site field marked Required adds a rule. REFERENCE NUMBER lands on ReferenceNumber,
            // which is empty here.
            validator.AddRequiredRules(new[] { new MandatoryFieldsSite { RequiredFieldName = new List<RequiredFieldName> { new RequiredFieldName { RequiredField = "REFERENCE NUMBER", Required = true } } } });
            Assert.Equal(new[] { "ReferenceNumber" }, Failed(validator, vm));
        }

        [Fact]
        public void PriorAuthorizationAsksDaysForInpatientsAndVisitsForOutpatients()
        {
            var vm = Blank<AdditionalDaysAuthorizedViewModel>();
            vm.DateAuthObtained = Today;
            vm.ReferenceNumber = "REF1";
            Assert.Equal(new[] { "NumberOfDaysAuthorized" }, Failed(new AdditionalDaysAuthorizedViewModelValidator(), vm));
            vm.IsOutpatient = true;
            // With IsOutpatient false, the day count is required. Once it is true, the visit count
            // is required instead and days no longer are.
            Assert.Equal(new[] { "NumberOfVisitsAuthorized" }, Failed(new AdditionalDaysAuthorizedViewModelValidator(), vm));
            vm.NumberOfVisitsAuthorized = 3;
            Assert.Empty(Failed(new AdditionalDaysAuthorizedViewModelValidator(), vm));
        }

        [Fact]
        public void CaseApplicationAsksSubmissionDetailsOnlyWhenSubmitting()
        {
            var vm = new CaseApplicationViewModel { ApplicationTypeId = "1" };
            // Submission fields are shown by default and need a date and a submitter. Hiding them
            // clears both, and IsChangeStatus then requires StatusDate.
            Assert.Equal(new[] { "DateApplicationSubmitted", "SubmittedBy" }, Failed(new CaseApplicationValidator(), vm));
            vm.ShowSubmitFields = false;
            Assert.Empty(Failed(new CaseApplicationValidator(), vm));
            vm.IsChangeStatus = true;
            Assert.Equal(new[] { "StatusDate" }, Failed(new CaseApplicationValidator(), vm));
        }

        [Fact]
        public void PolicyMemberNeedsRelationshipProviderAsLastFirstAndAnOrderedPeriod()
        {
            var vm = Blank<PolicyMemberViewModel>();
            vm.ID = "7-1";
            vm.RelationshipToInsuredId = "01";
            vm.EligibilityStartDate = new DateTime(2020, 1, 1);
            vm.PrimaryCareProvider = "SMITH JOHN";
            vm.EligibilityEndDate = new DateTime(2019, 1, 1);
            // A provider written without the comma of LAST,FIRST fails, as does an end before the
            // start. The provider error is reported first.
            Assert.Equal(new[] { "PrimaryCareProvider", "EligibilityEndDate" }, Failed(new PolicyMemberViewModelValidator(), vm));
            vm.PrimaryCareProvider = "SMITH,JOHN";
            vm.EligibilityEndDate = null;
            Assert.Empty(Failed(new PolicyMemberViewModelValidator(), vm));
        }

        [Fact]
        public void PolicyMemberRefusesAProviderNameWithMoreAfterItsLastFirstPart()
        {
            var vm = Blank<PolicyMemberViewModel>();
            vm.ID = "7-1";
            vm.RelationshipToInsuredId = "01";
            vm.EligibilityStartDate = new DateTime(2020, 1, 1);
            vm.PrimaryCareProvider = "SMITH,JOHN,JR";
            // A name with a further part after LAST,FIRST fails as well.
            Assert.Equal(new[] { "PrimaryCareProvider" }, Failed(new PolicyMemberViewModelValidator(), vm));
        }

        [Fact]
        public void SequenceNeedsACategoryAndAnEffectiveDateWithinTwoYears()
        {
            var vm = new ResourceSequenceEditViewModel();
            // With nothing set, only the category fails, so an empty effective date is allowed. A
            // date three years ahead fails.
            Assert.Equal(new[] { "CategoryId" }, Failed(new ResourceSequenceEditViewModelValidator(), vm));
            vm.CategoryId = "M";
            vm.EffectiveDateOfPriority = Today.AddYears(3);
            Assert.Equal(new[] { "EffectiveDateOfPriority" }, Failed(new ResourceSequenceEditViewModelValidator(), vm));
        }
    }
}
