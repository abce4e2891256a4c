/*
 * Tests full and quick registration and later changes to SSN, health record number and personal
 * details. It also checks that a refused command undoes every other command sent in the same
 * batch. Patients come from NewRegistration or RegisterPatient. Further messages use Send where a
 * refusal is expected and SendOk otherwise, and results are read from the demographics, banner,
 * profile and search endpoints. Each duplicate test first registers a holder patient whose number
 * or SSN a later command reuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// Registering patients, their health record numbers and social security numbers, and the rules that refuse
    /// a batch.
    /// </summary>
    public class RegistrationTests : PatientProfileTest
    {
        [Fact]
        public void RegisterPatient_shows_in_demographics_banner_profile_and_search()
        {
            // NewRegistration supplies the fields the assertions read back without setting them
            // here: last name, first name ALPHA, sex F, SSN and health record number.
            var registration = NewRegistration();
            registration.MaritalStatusId = "1";
            registration.TribeOfMembershipId = "2";
            registration.TribeQuantum = "1/2";
            registration.PresentCommunityId = 2;
            registration.PresentCommunityjoiningDate = new DateTime( 2020, 1, 1 );
            registration.PlaceOfBirthCity = "TULSA";
            registration.PlaceOfBirthStateId = "40";
            registration.StreetAddress = "1 ELM ST";
            registration.City = "PHOENIX";
            registration.StateId = "4";
            registration.ZipCode = "85001";
            registration.ResidencePhone = "555-0101";
            registration.PrimaryLanguageId = "144";
            // A carriage return in the home location is expected back as a line feed.
            registration.LocationOfHome = "NEAR THE RIVER\rBY THE MILL";
            // Each map pairs an id with a second value. In the personal-detail test, ethnicity
            // value "2" reads back with collection method PROXY.
            registration.RaceInformation = new Dictionary<string, string> { { "1", "1" } };
            registration.EthnicityInformation = new Dictionary<string, string> { { "2", "1" } };
            registration.IsVeteran = true;
            var id = Send( registration ).EntityId;

            var demographics = Get( "PatientDemographics/" + id );
            Assert.Equal( registration.LastName + ",ALPHA", (string) demographics["Name"] );
            Assert.Equal( "F", (string) demographics["Sex"]["Id"] );
            Assert.Equal( "MARRIED", (string) demographics["MaritalStatus"]["Name"] );
            // Place of birth joins the city with the abbreviation of state id 40.
            Assert.Equal( "TULSA, OK", (string) demographics["PlaceOfBirth"] );
            Assert.Equal( "1 ELM ST", (string) demographics["Address"]["StreetLine1"] );
            Assert.Equal( "BIRDTOWN", (string) demographics["Address"]["CurrentCommunity"]["Name"] );
            Assert.Equal( "ENGLISH", (string) demographics["PrimaryLanguage"]["Name"] );
            Assert.Equal( "AMERICAN INDIAN OR ALASKA NATIVE", (string) demographics["RaceInformations"].Single()["RaceName"] );
            Assert.Equal( "NOT HISPANIC OR LATINO", (string) demographics["EthnicityInformations"].Single()["EthnicityName"] );
            Assert.Equal( "NEAR THE RIVER\nBY THE MILL", (string) demographics["LocationOfHome"] );

            var banner = Get( "PatientBanner/" + id );
            Assert.Equal( registration.HealthRecordNumber, (string) banner["HealthRecordNumbers"].Single()["RecordNumber"] );
            // Inserting at 5 first keeps index 3 valid: 123456789 becomes 12345-6789, then
            // 123-45-6789.
            Assert.Equal( registration.SocialSecurityNumber.Insert( 5, "-" ).Insert( 3, "-" ), (string) banner["PrintableSsn"] );
            Assert.Equal( "CLERK,BRINOTEC", (string) banner["LastUpdatedBy"] );
            Assert.True( (bool) banner["IsVeteran"] );
            Assert.Equal( "CHEROKEE NATION", (string) Get( "PatientProfile/" + id )["TribeOfMembership"]["Name"] );

            var found = Get( "Patients/Search/" + registration.LastName );
            Assert.Equal( id, (string) found.Single()["ID"] );
            // The same search path matches a health record number as well as a last name.
            Assert.Equal( registration.HealthRecordNumber, (string) Get( "Patients/Search/" + registration.HealthRecordNumber ).Single()["HealthRecordNumber"] );
        }

        [Fact]
        public void QuickRegisterPatient_makes_a_pseudo_ssn_and_a_temporary_health_record_number()
        {
            var name = UniqueName();
            // Adding up to 9999 days to 1950-01-01 varies the birth date between runs. "P"
            // requests a pseudo SSN, which the banner shows ending in P, and AutoGenerateHrn
            // leaves the number to the service.
            var response = Send( new QuickRegisterPatient { MessageId = "quick", LastName = name, FirstName = "QUINN", MiddleInitial = "Q", GenderId = "M", DateOfBirth = new DateTime( 1950, 1, 1 ).AddDays( int.Parse( Digits( 4 ) ) ), SocialSecurityNumber = "P", DivisionId = Host.Division.ToString(), AutoGenerateHrn = true } );
            Assert.Equal( ResponseType.Success, response.ResponseType );

            var banner = Get( "PatientBanner/" + response.EntityId );
            Assert.Equal( name + ",QUINN Q", (string) banner["Name"] );
            Assert.EndsWith( "P", (string) banner["SocialSecurityNumber"] );
            // The generated number is T followed by five digits.
            Assert.Matches( "^T\\d{5}$", (string) banner["HealthRecordNumbers"].Single()["RecordNumber"] );
        }

        [Fact]
        public void A_health_record_number_in_use_refuses_registration_and_rolls_the_batch_back()
        {
            var holder = NewRegistration();
            holder.HealthRecordNumber = Digits( 5 );
            // holder is registered only so that its health record number is taken.
            Send( holder );
            var first = RegisterPatient();

            var duplicate = NewRegistration();
            duplicate.HealthRecordNumber = holder.HealthRecordNumber;
            // The alias and the duplicate registration share one batch, so refusing the
            // registration must also undo the alias.
            var response = Send( new AddAlias { MessageId = "alias", PatientId = first, Alias = "ROLLED,BACK" }, duplicate );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "DuplicateHrnNotAllowed", response.ResponseCode );
            Assert.Empty( Get( "PatientProfile/" + first )["Alias"] );
            Assert.Empty( Get( "Patients/Search/" + duplicate.LastName ) );

            // A temporary number is the same number: T12345 is taken when 12345 is.
            var quick = new QuickRegisterPatient { MessageId = "quick", LastName = duplicate.LastName, FirstName = "Q", GenderId = "M", DateOfBirth = new DateTime( 1990, 1, 1 ), ReasonForNoSsnId = "1", DivisionId = Host.Division.ToString(), HealthRecordNumber = "T" + holder.HealthRecordNumber };
            // Quick registration goes through the same duplicate check, and the search below
            // confirms that no patient was left behind.
            Assert.Equal( "DuplicateHrnNotAllowed", Send( quick ).ResponseCode );
            Assert.Empty( Get( "Patients/Search/" + duplicate.LastName ) );
        }

        [Fact]
        public void RecordHealthRecordNumber_changes_the_number_and_an_inactivating_disposition_deactivates_it()
        {
            var id = RegisterPatient();
            var number = Digits( 6 );

            SendOk( new RecordHealthRecordNumber { MessageId = "hrn", PatientId = id, FacilityId = Host.Division.ToString(), RecordNumber = number } );
            var record = Get( "PatientProfile/" + id )["HealthRecordNumbers"].Single();
            Assert.Equal( number, (string) record["RecordNumber"] );
            // A number recorded without a disposition carries a null Status.
            Assert.Null( record["Status"].ToObject<object>() );

            // Recording the same number again with a disposition updates the existing record,
            // since Single below still succeeds.
            SendOk( new RecordHealthRecordNumber { MessageId = "hrn", PatientId = id, FacilityId = Host.Division.ToString(), RecordNumber = number, RecordDispositionId = "3" } );
            record = Get( "PatientProfile/" + id )["HealthRecordNumbers"].Single();
            Assert.Equal( "D", (string) record["Status"]["Id"] );
            Assert.Equal( "INACTIVE RECORD", (string) record["RecordDisposition"]["Name"] );
            Assert.Equal( DateTime.Today, (DateTime) record["DateInactivatedDeleted"] );
        }

        [Fact]
        public void A_health_record_number_of_another_patient_is_refused_and_the_batch_rolled_back()
        {
            var holder = NewRegistration();
            Send( holder );
            var id = RegisterPatient();
            // own is read before the failing batch so the test can show it is unchanged
            // afterwards.
            var own = (string) Get( "PatientBanner/" + id )["HealthRecordNumbers"].Single()["RecordNumber"];

            var response = Send(
                new ChangePreferredName { MessageId = "preferred", PatientId = id, PreferredNameText = "ROLLED BACK" },
                new RecordHealthRecordNumber { MessageId = "hrn", PatientId = id, FacilityId = Host.Division.ToString(), RecordNumber = holder.HealthRecordNumber } );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "DuplicateHrnNotAllowed", response.ResponseCode );
            var banner = Get( "PatientBanner/" + id );
            // A null preferred name shows that the earlier command in the batch was undone with
            // the refused number.
            Assert.Null( (string) banner["PreferredName"] );
            Assert.Equal( own, (string) banner["HealthRecordNumbers"].Single()["RecordNumber"] );
        }

        [Fact]
        public void ChangePatientPersonalDetail_changes_the_demographics_and_a_changed_sex_follows_in_the_legal_sex()
        {
            var id = RegisterPatient();

            // Race and ethnicity each end up as a single entry, as the Single calls below require.
            SendOk( new ChangePatientPersonalDetail
            {
                MessageId = "personal", PatientId = id, SocialSecurityNumber = Digits( 9 ), DateOfBirth = new DateTime( 1981, 6, 7 ), SexId = "M",
                MaritalStatusId = "8", ReligiousPreferenceId = "4", BeneficiaryId = "1", EligibilityStatusId = "C", EmployerId = "1",
                EmploymentStatusId = "1", SsnVerificationStatusId = "1", EligibilityModifierReason = new List<string> { "1", "2" },
                RaceInformation = new Dictionary<string, string> { { "4", "2" } }, EthnicityInformation = new Dictionary<string, string> { { "1", "2" } }
            } );

            var demographics = Get( "PatientDemographics/" + id );
            Assert.Equal( new DateTime( 1981, 6, 7 ), (DateTime) demographics["DateOfBirth"] );
            Assert.Equal( "SINGLE", (string) demographics["MaritalStatus"]["Name"] );
            Assert.Equal( "NONE", (string) demographics["ReligiousPreference"]["Name"] );
            Assert.Equal( "C", (string) demographics["EligibilityStatus"]["Id"] );
            Assert.Equal( "VERIFIED", (string) demographics["SsnVerificationStatus"]["Name"] );
            Assert.Equal( "EMPLOYED FULL TIME - ACME CONSTRUCTION", (string) demographics["Employment"] );
            // The two modifier reason ids come back as two named modifiers in this order.
            Assert.Equal( new[] { "BIRTH CERTIFICATE", "TRIBAL ENROLLMENT CARD" }, demographics["EligibilityModifierReason"].Select( x => (string) x["EligibilityModifier"]["Name"] ) );
            Assert.Equal( "WHITE", (string) demographics["RaceInformations"].Single()["RaceName"] );
            Assert.Equal( "PROXY", (string) demographics["EthnicityInformations"].Single()["CollectionMethodName"] );
            // The sex sent in the change also appears as the legal sex in the profile.
            Assert.Equal( "M", (string) Get( "PatientProfile/" + id )["LegalSexDetails"].Single()["Name"]["Id"] );
        }

        [Fact]
        public void An_ssn_in_use_is_refused_and_the_batch_rolled_back()
        {
            var holder = NewRegistration();
            Send( holder );
            var id = RegisterPatient();

            var response = Send(
                new ChangePreferredName { MessageId = "preferred", PatientId = id, PreferredNameText = "ROLLED BACK" },
                new ChangePatientPersonalDetail { MessageId = "personal", PatientId = id, SocialSecurityNumber = holder.SocialSecurityNumber, DateOfBirth = new DateTime( 1980, 5, 6 ), SexId = "F" } );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            // The SSN check runs on a personal-detail change too, and its refusal also undoes the
            // preferred name sent before it.
            Assert.Equal( "DuplicateSsnNotAllowed", response.ResponseCode );
            Assert.Null( (string) Get( "PatientBanner/" + id )["PreferredName"] );
        }

        [Fact]
        public void Search_finds_a_patient_by_the_ssn_written_with_dashes()
        {
            // The SSN is 1 followed by eight random digits, nine digits in all.
            var ssn = "1" + Digits( 8 );
            var id = RegisterPatient( x => x.SocialSecurityNumber = ssn );

            // Searching with the dashed form still finds the patient registered under the plain
            // nine digits.
            Assert.Equal( id, (string) Get( "Patients/Search/" + ssn.Insert( 5, "-" ).Insert( 3, "-" ) ).Single()["ID"] );
        }
    }
}
