/*
 * Runs the module's insurance messages end to end. Each test registers a new patient, sends Add
 * and Change messages through SendOk, and reads the records back as JSON through Get. The string
 * SendOk returns is used as the new record's id. Several messages passed to one SendOk go
 * together, so a change, an add and a remove can land in one call. Ids read back use "||" as
 * separator, while the guarantor, policy member, third-party liability and workman's compensation
 * changes name their record with "-" in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// Medicaid, private insurance with its policy holders and members, guarantors, third-party liability and
    /// workman's compensation, as their edit views send them, read back through the views that open them.
    /// </summary>
    public class CoverageTests : InsuranceTest
    {
        /// <summary>The record id of the patient's coverage of the type, as the client cuts it from the resource id.</summary>
        private string Coverage( string patientId, string type )
        {
            // Single throws unless the patient has exactly one coverage of the type.
            var id = (string) Get( "PatientInsurance/" + patientId ).Single( x => (string) x["Type"] == type )["ID"];
            // The record id is the part of the resource id before its first colon, so "X:Y" yields
            // "X". An id with no colon makes IndexOf return -1, and Remove then throws
            // ArgumentOutOfRangeException.
            return id.Remove( id.IndexOf( ':' ) );
        }

        [Fact]
        public void Medicaid_is_added_changed_and_its_eligibilities_kept()
        {
            var id = RegisterPatient();
            // The add carries one eligibility, so the record starts with exactly one.
            var medicaidId = SendOk( new AddMedicaidEligible
            {
                MessageId = "add", PatientId = id, InsurerId = Medicaid, StateId = "4", CardOnFile = true, CardFilingDate = new DateTime( 2024, 1, 5 ),
                MedicaidName = "DOE,JANE", MedicaidNumber = "AZ" + Digits( 7 ), RateCode = "R1", RelationshipToInsuredId = "1", SexOfInsuredId = "F",
                Eligibilities = new List<AddMedicaidEligibility> { new AddMedicaidEligibility { CoverageType = "F", StartDate = new DateTime( 2024, 1, 1 ) } }
            } );
            // The id of that first eligibility, which is removed later.
            var first = (string) Get( "MedicaidEligible/" + medicaidId )["Eligibilities"].Single()["ID"];

            SendOk( new AddMedicaidEligibility { MessageId = "e", ParentId = medicaidId, CoverageType = "P", StartDate = new DateTime( 2025, 1, 1 ) } );
            // Picked by its coverage type P, which only the eligibility just added has.
            var second = (string) Get( "MedicaidEligible/" + medicaidId )["Eligibilities"].Single( x => (string) x["CoverageType"] == "P" )["ID"];
            // One call changes the Medicaid, moves the second eligibility to coverage Q with an
            // end date, and removes the first.
            SendOk(
                new ChangeMedicaidEligible { MessageId = "c", MedicaidId = medicaidId, InsurerId = Medicaid, PlanId = BlueShield, StateId = "4", CardOnFile = false, CardFilingDate = new DateTime( 2024, 1, 5 ), MedicaidName = "DOE,JANE B", MedicaidNumber = "AZ1234567", RateCode = "R2" },
                new ChangeMedicaidEligibility { MessageId = "d", ParentId = medicaidId, EligibilityId = second, CoverageType = "Q", StartDate = new DateTime( 2025, 2, 1 ), EndDate = new DateTime( 2025, 12, 31 ) },
                new RemoveMedicaidEligibility { MessageId = "r", ParentId = medicaidId, EligibilityId = first } );

            var medicaid = Get( "MedicaidEligible/" + medicaidId );
            Assert.Equal( "AZ1234567", (string) medicaid["MedicaidNumber"] );
            Assert.Equal( "BLUE SHIELD", (string) medicaid["Plan"]["Name"] );
            // CardOnFile false comes back with no filing date, even though the change still sent
            // one.
            Assert.False( (bool) medicaid["CardOnFile"] );
            Assert.Null( (DateTime?) medicaid["CardFilingDate"] );
            // Only the changed eligibility remains.
            var eligibility = medicaid["Eligibilities"].Single();
            Assert.Equal( "Q", (string) eligibility["CoverageType"] );
            Assert.Equal( new DateTime( 2025, 12, 31 ), (DateTime) eligibility["EndDate"] );
            // The patient's coverage list names the same record the add returned.
            Assert.Equal( medicaidId, Coverage( id, "MEDICAID" ) );
        }

        [Fact]
        public void A_patient_holding_a_policy_is_its_holder_and_member()
        {
            var id = RegisterPatient();
            // One message makes the patient both policy holder and member. The ids 301 and "1"
            // name the coverage, group and employer checked below.
            SendOk( new AddPatientAsPolicyHolder
            {
                MessageId = "holder", PatientId = id, InsurerId = BlueShield, CoverageId = 301, RelationshipToInsuredId = "1", PolicyNumber = "BS" + Digits( 6 ),
                MemberNumber = "M-7", EligibilityStartDate = new DateTime( 2024, 1, 1 ), GroupId = "301", SexId = "F", StateId = "4", EmploymentStatusId = "1",
                EmployerId = "1", PolicyHolderName = "DOE,JANE", Street = "1 MAIN ST", City = "PHOENIX", Zip = "85003-1234", HolderPhoneNumber = "602-555-0100",
                CardName = "JANE DOE", DateOfBirth = new DateTime( 1950, 5, 6 )
            } );

            var insurer = Get( "PatientPrivateInsurer/" + id ).Single();
            Assert.Equal( "BLUE SHIELD", (string) insurer["Insurer"]["Name"] );
            // CoverageId 301 reads back as the GOLD PLAN coverage.
            Assert.Equal( "GOLD PLAN", (string) insurer["Coverage"]["Name"] );
            Assert.Equal( "M-7", (string) insurer["MemberNumber"] );
            var holder = insurer["PolicyHolder"];
            Assert.Equal( "DOE,JANE", (string) holder["PolicyHolderName"] );
            // The ZIP sent with its four-digit suffix is stored as its first five digits.
            Assert.Equal( "85003", (string) holder["Zip"] );
            Assert.Equal( "ACME GROUP PLAN", (string) holder["Group"]["GroupName"] );
            // The private insurer opens under the id the patient's list gives it.
            Assert.Equal( (string) insurer["ID"], (string) Get( "PrivateInsurer/" + (string) insurer["ID"] )["ID"] );
            Assert.Equal( (string) insurer["ID"], Coverage( id, "PRIVATE" ) );
        }

        [Fact]
        public void A_policy_holder_is_added_changed_and_gains_members()
        {
            var member = RegisterPatient();
            // The search below must find exactly one holder of this name, and the name must
            // survive Encoded with its &, . and space.
            var holderName = Unique( "HOLDER,A&B. " );
            var holderId = SendOk( new AddPolicyHolder
            {
                MessageId = "holder", InsurerId = BlueShield, PolicyHolderName = holderName, PolicyNumber = "BS" + Digits( 6 ), CoverageTypeId = 301, GroupId = "301",
                SexId = "M", Street = "2 MAIN ST", City = "PHOENIX", StateId = "4", Zip = "85004", EmploymentStatusId = "1", EffectiveDate = new DateTime( 2024, 1, 1 )
            } );
            // The lower-cased query still finds the holder and returns its name as stored.
            Assert.Equal( holderName, (string) Get( "PolicyHolder/Search/" + Encoded( holderName.ToLower() ) ).Single()["PolicyHolderName"] );

            // The holder change and the new member go in one call, and the member takes the new
            // policy number.
            SendOk(
                new ChangePolicyHolder { MessageId = "c", PolicyHolderId = holderId, InsurerId = BlueShield, PolicyHolderName = holderName, PolicyNumber = "BS777777", CoverageTypeId = 301, SexId = "M", Street = "3 MAIN ST", City = "MESA", StateId = "4", Zip = "85201" },
                new AddPolicyMemberToPrivateInsurance { MessageId = "m", PatientId = member, PolicyHolderId = holderId, InsurerId = BlueShield, CoverageId = 301, RelationshipToInsuredId = "2", EligibilityStartDate = new DateTime( 2024, 2, 1 ), PolicyNumber = "BS777777" } );

            var holder = Get( "PolicyHolder/" + holderId );
            Assert.Equal( "3 MAIN ST", (string) holder["Street"] );
            // no expiration date: none is stored, and the holder stays active
            Assert.Equal( JTokenType.Null, holder["ExpirationDate"].Type );
            Assert.True( (bool) holder["Active"] );
            Assert.Equal( "BS777777", (string) holder["PolicyNumber"] );
            // The holder has exactly one member: the patient added above.
            var membership = Get( "PolicyMember/" + holderId ).Single();
            Assert.Equal( member, (string) membership["Patient"]["ID"] );

            // The membership id is read with "||" and this change wants "-". What changes is the
            // eligibility end date and member number M-9.
            SendOk( new ChangePrivateInsurancePolicyMember { MessageId = "e", PatientId = member, PrivateInsuranceId = ( (string) membership["ID"] ).Replace( "||", "-" ), PolicyHolderId = holderId, InsurerId = BlueShield, CoverageId = 301, RelationshipToInsuredId = "2", EligibilityStartDate = new DateTime( 2024, 2, 1 ), EligibilityEndDate = new DateTime( 2024, 12, 31 ), MemberNumber = "M-9" } );
            var changed = Get( "PatientPrivateInsurer/" + member ).Single();
            Assert.Equal( "M-9", (string) changed["MemberNumber"] );
            // no policy number of more than 5 characters: the policy keeps its number
            Assert.Equal( "BS777777", (string) changed["PolicyNumber"] );
            Assert.Equal( new DateTime( 2024, 12, 31 ), (DateTime) changed["EligibilityEndDate"] );
        }

        [Fact]
        public void A_guarantor_is_added_with_eligibilities_changed_and_its_eligibilities_kept()
        {
            var id = RegisterPatient();
            var guarantorName = Unique( "GUARANTOR A&B. " );
            // The guarantor starts with one eligibility.
            SendOk( new AddPatientGuarantor
            {
                MessageId = "g", PatientId = id, Name = guarantorName, Street = "5 CASH ST", City = "TEMPE", StateId = "4", Zip = "85281", RelationId = "2",
                GenderId = "M", ReferenceNumber = "R-1", PoNumber = "PO-1", DateOfBirth = new DateTime( 1960, 1, 2 ),
                Eligibilities = new List<AddGuarantorEligibility> { new AddGuarantorEligibility { StartDate = new DateTime( 2024, 1, 1 ) } }
            } );
            // The guarantor's record id, taken from the patient's coverage list.
            var guarantorId = Coverage( id, "GUARANTOR" );
            var guarantor = Get( "Guarantor/" + guarantorId );
            // Added by name, the guarantor reads back with an insurer of that name, and the
            // guarantor insurer search finds it too.
            Assert.Equal( guarantorName, (string) guarantor["Insurer"]["Name"] );
            Assert.Equal( guarantorName, (string) Get( "GuarantorInsurer/Search/" + Encoded( guarantorName ) ).Single()["Name"] );
            var first = (string) guarantor["Eligibilities"].Single()["ID"];

            // The change names employer 1 and no name; the eligibility add rides in the same call.
            SendOk(
                new ChangePatientGuarantor { MessageId = "c", PatientId = id, GuarantorId = guarantorId.Replace( "||", "-" ), EmployerId = "1", RelationId = "2", ReferenceNumber = "R-2", DateOfBirth = new DateTime( 1960, 1, 2 ) },
                new AddGuarantorEligibility { MessageId = "a", ParentId = guarantorId, StartDate = new DateTime( 2025, 1, 1 ) } );
            // The only eligibility that is not the first is the one just added.
            var second = (string) Get( "Guarantor/" + guarantorId )["Eligibilities"].Single( x => (string) x["ID"] != first )["ID"];
            // Changing the second and removing the first in one call leaves only the second.
            SendOk(
                new ChangeGuarantorEligibility { MessageId = "e", ParentId = guarantorId, EligibilityId = second, StartDate = new DateTime( 2025, 2, 1 ), EndDate = new DateTime( 2025, 3, 1 ) },
                new RemoveGuarantorEligibility { MessageId = "r", ParentId = guarantorId, EligibilityId = first } );

            guarantor = Get( "Guarantor/" + guarantorId );
            Assert.Equal( "R-2", (string) guarantor["ReferenceNumber"] );
            Assert.Equal( "ACME CONSTRUCTION", (string) guarantor["Employer"]["Name"] );
            // After the change the guarantor shows the employer, and its Insurer reads back as
            // null.
            Assert.Equal( JTokenType.Null, guarantor["Insurer"].Type );
            var eligibility = guarantor["Eligibilities"].Single();
            Assert.Equal( new DateTime( 2025, 3, 1 ), (DateTime) eligibility["EndDate"] );
        }

        [Fact]
        public void Third_party_liability_is_added_and_changed()
        {
            var id = RegisterPatient();
            SendOk( new AddThirdPartyLiability { MessageId = "a", PatientId = id, InsurerId = BlueShield, DateOfInjury = new DateTime( 2024, 5, 6 ), PolicyNumber = "TPL-1", EffectiveDate = new DateTime( 2024, 5, 6 ), ResponsiblePartyName = "DRIVER,OTHER", CauseOfInjury = "FALL" } );
            // The record id comes from the patient's coverage list, not from SendOk.
            var injuryId = Coverage( id, "THIRD PARTY LIABILITY" );
            Assert.Equal( "FALL", (string) Get( "ThirdPartyLiability/" + injuryId )["CauseOfInjury"] );

            // The change names the record by its id with "-"; the ending date and claim number are
            // new.
            SendOk( new ChangeThirdPartyLiability { MessageId = "c", PatientId = id, ThirdPartyLiabilityId = injuryId.Replace( "||", "-" ), InsurerId = BlueShield, DateOfInjury = new DateTime( 2024, 5, 6 ), PolicyNumber = "TPL-2", EffectiveDate = new DateTime( 2024, 5, 6 ), EndingDate = new DateTime( 2024, 9, 1 ), ClaimNumber = "CL-9", CauseOfInjury = "SLIP" } );

            var injury = Get( "ThirdPartyLiability/" + injuryId );
            Assert.Equal( "TPL-2", (string) injury["PolicyNumber"] );
            Assert.Equal( "CL-9", (string) injury["ClaimNumber"] );
            Assert.Equal( new DateTime( 2024, 9, 1 ), (DateTime) injury["EndingDate"] );
        }

        [Fact]
        public void Workmans_compensation_is_added_and_changed()
        {
            var id = RegisterPatient();
            SendOk( new AddWorkmansCompensationInjury { MessageId = "a", PatientId = id, InsurerId = BlueShield, PatientsEmployerId = "1", ClaimStatusId = "O", ClaimFiled = true, ClaimNumber = "WC-1", DateOfInjury = new DateTime( 2024, 2, 3 ), EffectiveDate = new DateTime( 2024, 2, 3 ), TypeOfAccident = "LIFTING" } );
            // As with third-party liability, the id is looked up by coverage type.
            var injuryId = Coverage( id, "WORKMANS COMPENSATION" );
            Assert.Equal( "WC-1", (string) Get( "WorkmansCompensation/" + injuryId )["ClaimNumber"] );

            SendOk( new ChangeWorkmansCompensationInjury { MessageId = "c", PatientId = id, WorkmansCompId = injuryId.Replace( "||", "-" ), InsurerId = BlueShield, PatientsEmployerId = "1", ClaimStatusId = "O", ClaimFiled = true, ClaimNumber = "WC-2", DateOfInjury = new DateTime( 2024, 2, 3 ), EffectiveDate = new DateTime( 2024, 2, 3 ), ExpirationDate = new DateTime( 2024, 8, 1 ), TypeOfAccident = "LIFTING" } );

            var injury = Get( "WorkmansCompensation/" + injuryId );
            Assert.Equal( "WC-2", (string) injury["ClaimNumber"] );
            Assert.Equal( "ACME CONSTRUCTION", (string) injury["PatientsEmployer"]["Name"] );
            Assert.Equal( new DateTime( 2024, 8, 1 ), (DateTime) injury["ExpirationDate"] );
            // Still one coverage: the change updated the record rather than adding one.
            Assert.Single( Get( "PatientInsurance/" + id ) );
        }

        [Fact]
        public void Changing_an_earlier_workmans_compensation_injury_replies_with_its_id()
        {
            var id = RegisterPatient();
            // The first injury's id, as SendOk returns it.
            var first = SendOk( new AddWorkmansCompensationInjury { MessageId = "a", PatientId = id, InsurerId = BlueShield, PatientsEmployerId = "1", ClaimStatusId = "O", ClaimNumber = "WC-1", DateOfInjury = new DateTime( 2024, 2, 3 ), EffectiveDate = new DateTime( 2024, 2, 3 ) } );
            // A second injury, so the first is no longer the patient's latest.
            SendOk( new AddWorkmansCompensationInjury { MessageId = "b", PatientId = id, InsurerId = BlueShield, PatientsEmployerId = "1", ClaimStatusId = "O", ClaimNumber = "WC-3", DateOfInjury = new DateTime( 2024, 5, 6 ), EffectiveDate = new DateTime( 2024, 5, 6 ) } );

            var changed = SendOk( new ChangeWorkmansCompensationInjury { MessageId = "c", PatientId = id, WorkmansCompId = first.Replace( "||", "-" ), InsurerId = BlueShield, PatientsEmployerId = "1", ClaimStatusId = "O", ClaimNumber = "WC-2", DateOfInjury = new DateTime( 2024, 2, 3 ), EffectiveDate = new DateTime( 2024, 2, 3 ) } );

            // The change replies with the first injury's id, not the latest one's.
            Assert.Equal( first, changed );
            // The new claim number landed on the first injury.
            Assert.Equal( "WC-2", (string) Get( "WorkmansCompensation/" + first )["ClaimNumber"] );
        }
    }
}
