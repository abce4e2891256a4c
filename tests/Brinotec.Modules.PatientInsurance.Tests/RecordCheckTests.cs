/*
 * Registers a fresh patient for each test, sends coverage, consent or case messages for it, and
 * reads the notification codes RecordChecks returns for one region such as MCR, MSP or PVT. Each
 * assertion lists the codes the region must report at that point. A change to any check's
 * conditions therefore shows up as an added or missing code here. Several tests then send a
 * further message and read again, showing a code move from missing to expired, or disappear once
 * the gap is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// The insurance record checks (GET PatientRecordNotification/{id}/{region}) on registered patients: what is
    /// missing or expired in each coverage, survey and consent.
    /// </summary>
    public class RecordCheckTests : InsuranceTest
    {
        [Fact]
        public void Medicare_reports_a_bad_name_an_incomplete_insurer_and_a_missing_then_expired_survey()
        {
            var id = RegisterPatient();
            // A new patient with no coverage gets no MSP codes, which is the base the later reads
            // differ from.
            Assert.Empty( RecordChecks( id, "MSP" ) );
            // the MEDICARE insurer of the seed has no state
            SendOk( new AddMedicareEligible { MessageId = "m", PatientId = id, InsurerId = Medicare, MedicareName = "JANE DOE", MedicareNumber = "1EG4TE5MK73", MedReleaseDate = DateTime.Today, Eligibilities = new List<AddMedicareEligibility> { new AddMedicareEligibility { CoverageType = "A", StartDate = new DateTime( 2015, 1, 1 ) } } } );

            // The Medicare region reports two codes, and MSP reports one for as long as no survey
            // exists.
            Assert.Equal( new[] { "136", "227" }, RecordChecks( id, "MCR" ) );
            Assert.Equal( new[] { "004" }, RecordChecks( id, "MSP" ) );

            // A survey dated 91 days back turns 004 into 005: the survey now exists but counts as
            // expired.
            SendOk( new AddMspSurvey { MessageId = "old", PatientId = id, DateSurveyGiven = DateTime.Today.AddDays( -91 ), MedicareSecondaryReasonId = "N" } );
            Assert.Equal( new[] { "005" }, RecordChecks( id, "MSP" ) );
            // CreateMspPatient clears the MSP codes entirely.
            SendOk( new CreateMspPatient { MessageId = "new", PatientId = id } );
            Assert.Empty( RecordChecks( id, "MSP" ) );
        }

        [Fact]
        public void Railroad_injuries_report_a_bad_name_an_incomplete_insurer_and_missing_claim_numbers()
        {
            var id = RegisterPatient();
            // One batch adds railroad, third-party liability and workers' compensation coverage,
            // with a name lacking a comma and no claim numbers.
            SendOk(
                new AddRailroadEligible { MessageId = "r", PatientId = id, InsurerId = Railroad, RailroadName = "DOE JANE", RailroadNumber = "700" + Digits( 6 ), Eligibilities = new List<AddRailroadEligibility> { new AddRailroadEligibility { CoverageType = "A", StartDate = new DateTime( 2013, 9, 1 ) } } },
                new AddThirdPartyLiability { MessageId = "t", PatientId = id, InsurerId = BlueShield, DateOfInjury = new DateTime( 2024, 5, 6 ), EffectiveDate = new DateTime( 2024, 5, 6 ) },
                new AddWorkmansCompensationInjury { MessageId = "w", PatientId = id, InsurerId = BlueShield, DateOfInjury = new DateTime( 2024, 2, 3 ), EffectiveDate = new DateTime( 2024, 2, 3 ) } );

            Assert.Equal( new[] { "236", "327" }, RecordChecks( id, "RLD" ) );
            Assert.Equal( new[] { "222" }, RecordChecks( id, "TPL" ) );
            Assert.Equal( new[] { "122" }, RecordChecks( id, "WRK" ) );
            // With railroad coverage and no survey, MSP reports 004 here too.
            Assert.Equal( new[] { "004" }, RecordChecks( id, "MSP" ) );
        }

        [Fact]
        public void Medicaid_reports_what_its_insurer_requires_and_the_record_lacks()
        {
            var id = RegisterPatient();
            // A Medicaid-type insurer is created with the plan-name, rate-code and coverage flags
            // set, so the record below is checked against those requirements.
            var insurerId = SendOk( new AddInsurance { MessageId = "i", Name = Unique( "MEDICAID " ), InsurerTypeId = "4", StatusId = "A", Street = "1 STATE ST", City = "PHOENIX", StateId = "4", Zip = "85007", PlanNameRequired = true, MedicaidRateCodeRequired = true, MedicaidCoverageRequired = true } );
            // The eligibility's coverage type is a single space, and the record sends no plan name
            // or rate code.
            SendOk( new AddMedicaidEligible { MessageId = "m", PatientId = id, InsurerId = long.Parse( insurerId ), MedicaidName = "JANE DOE", MedicaidNumber = "AZ" + Digits( 7 ), Eligibilities = new List<AddMedicaidEligibility> { new AddMedicaidEligibility { CoverageType = " ", StartDate = new DateTime( 2024, 1, 1 ) } } } );

            Assert.Equal( new[] { "030", "031", "036", "220" }, RecordChecks( id, "MCD" ) );
        }

        [Fact]
        public void Private_insurance_reports_a_missing_policy_holder_and_relationship()
        {
            var id = RegisterPatient();
            // The private coverage names neither a policy holder nor a relationship to the
            // insured.
            SendOk( new AddPolicyMemberToPrivateInsurance { MessageId = "p", PatientId = id, InsurerId = BlueShield, EligibilityStartDate = new DateTime( 2024, 1, 1 ), PolicyNumber = "BS" + Digits( 6 ) } );

            Assert.Equal( new[] { "016", "023" }, RecordChecks( id, "PVT" ) );
        }

        [Fact]
        public void A_dependant_reports_holder_gaps_and_consents_missing_then_expired()
        {
            var id = RegisterPatient();
            // a holder born on another day than the patient makes the patient a dependant
            var holderId = SendOk( new AddPolicyHolder { MessageId = "h", InsurerId = BlueShield, PolicyHolderName = "DOE JOHN", DateOfBirth = new DateTime( 1948, 1, 1 ), Street = "1 MAIN ST" } );
            // The holder id comes from the previous send, and RelationshipToInsuredId is set, so
            // no relationship code is expected below.
            SendOk( new AddPolicyMemberToPrivateInsurance { MessageId = "p", PatientId = id, PolicyHolderId = holderId, InsurerId = BlueShield, RelationshipToInsuredId = "2", EligibilityStartDate = new DateTime( 2024, 1, 1 ), PolicyNumber = "BS" + Digits( 6 ) } );

            // no consents (001, 013); the holder's address, employment status, group, name, sex, policy number and plan
            Assert.Equal( new[] { "001", "010", "013", "017", "019", "020", "024", "025", "322" }, RecordChecks( id, "PVT" ) );
            // the site does not require the release of information
            Assert.Equal( (int) RecordNotificationStatus.Warning, (int) Get( "PatientRecordNotification/" + id + "/PVT" ).Single( x => (string) x["NotificationId"] == "013" )["Status"] );

            // Both consents are dated one year and one day ago. The missing codes 001 and 013 give
            // way to 003 and 014, read through a filter that keeps just those four codes.
            SendOk( new AddAobRoi { MessageId = "old", PatientId = id, AobDate = DateTime.Today.AddYears( -1 ).AddDays( -1 ), RoiDate = DateTime.Today.AddYears( -1 ).AddDays( -1 ) } );
            Assert.Equal( new[] { "003", "014" }, RecordChecks( id, "PVT" ).Where( x => x == "001" || x == "003" || x == "013" || x == "014" ) );

            // Consents dated today clear all four consent codes.
            SendOk( new AddAobRoi { MessageId = "new", PatientId = id, AobDate = DateTime.Today, RoiDate = DateTime.Today } );
            Assert.Empty( RecordChecks( id, "PVT" ).Where( x => x == "001" || x == "003" || x == "013" || x == "014" ) );
        }

        [Fact]
        public void An_open_case_and_a_guarantor_without_address_are_reported()
        {
            var id = RegisterPatient();
            // The case is sent with status O and an empty application list. The guarantor gets a
            // street but no city, state or zip.
            SendOk(
                new AddBenefitCoordinatorCase { MessageId = "c", PatientId = id, AssignedToId = "1", CaseTypeId = "M", StatusId = "O", DateAssigned = DateTime.Today, Applications = new List<AddCaseApplication>() },
                new AddPatientGuarantor { MessageId = "g", PatientId = id, Name = Unique( "GUARANTOR " ), Street = "1 NOWHERE", DateOfBirth = new DateTime( 1960, 1, 1 ), Eligibilities = new List<AddGuarantorEligibility> { new AddGuarantorEligibility { StartDate = new DateTime( 2024, 1, 1 ) } } } );

            Assert.Equal( new[] { "034" }, RecordChecks( id, "CAS" ) );
            Assert.Equal( new[] { "012" }, RecordChecks( id, "GUR" ) );

            // The case id is found with a filter query on PatientId. The filter text is escaped
            // with Uri.EscapeDataString because it holds spaces and quotes.
            var caseId = (string) Get( "BenefitCoordinatorCase?$filter=" + Uri.EscapeDataString( "PatientId eq '" + id + "'" ) ).Single()["ID"];
            // Closing sets status C with a completion date, and the same id goes into both ID and
            // CaseId. Afterwards the case region reports nothing.
            SendOk( new ChangeBenefitCoordinatorCase { MessageId = "close", ID = caseId, CaseId = caseId, StatusId = "C", DateCompleted = DateTime.Today } );
            Assert.Empty( RecordChecks( id, "CAS" ) );
        }
    }
}
