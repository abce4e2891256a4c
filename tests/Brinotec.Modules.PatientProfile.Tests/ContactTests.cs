/*
 * Sends address, community, contact and family messages for a newly registered patient, then reads
 * them back through the demographics, profile and address history queries. The reference IDs in
 * the messages come back as the names the assertions spell out, such as state "4" shown as AZ.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// Address and community, emergency contact, next of kin and family.
    /// </summary>
    public class ContactTests : PatientProfileTest
    {
        [Fact]
        public void A_changed_address_keeps_the_old_one_in_the_history_with_the_communities_lived_in()
        {
            var id = RegisterPatient();

            // LocationOfHome carries a carriage return, which the demographics later split into
            // separate lines.
            SendOk( new ChangePatientAddress
            {
                MessageId = "a1", PatientId = id, StreetLine1 = "9 OAK AVE", StreetLine2 = "APT 2", City = "TUCSON", StateId = "4", ZipCode = "85701",
                ResidencePhone = "555-0202", OtherPhone = "555-0203", CurrentCommunityId = "1", RxResidenceId = "2",
                CommunityJoiningDate = new DateTime( 2023, 1, 1 ), LocationOfHome = "BLUE HOUSE\rPAST THE MILL"
            } );
            // The second change moves the patient from community "1" to "3" and keeps the same
            // home location.
            SendOk( new ChangePatientAddress { MessageId = "a2", PatientId = id, StreetLine1 = "10 PINE AVE", City = "TUCSON", StateId = "4", ZipCode = "85702", CurrentCommunityId = "3", RxResidenceId = "2", CommunityJoiningDate = new DateTime( 2024, 1, 1 ), LocationOfHome = "BLUE HOUSE\rPAST THE MILL" } );

            var demographics = Get( "PatientDemographics/" + id );
            var address = demographics["Address"];
            Assert.Equal( "10 PINE AVE", (string) address["StreetLine1"] );
            Assert.Equal( "WOLFETOWN", (string) address["CurrentCommunity"]["Name"] );
            Assert.Equal( "NURSING HOME", (string) address["RxPatientResidence"] );
            // Both communities must appear; they are sorted because their order is not asserted.
            Assert.Equal( new[] { "BIG COVE", "WOLFETOWN" }, demographics["PreviousCommunities"].Select( x => (string) x["Community"]["Name"] ).OrderBy( x => x ) );
            // Each line of LocationOfHome becomes its own Location entry, in order.
            Assert.Equal( new[] { "BLUE HOUSE", "PAST THE MILL" }, demographics["LocationOfHomeView"].Select( x => (string) x["Location"] ) );

            // Exactly one history row is expected: the replaced address, joined with commas,
            // showing the state abbreviation and keeping its residence phone.
            var history = Get( "PatientAddressHistory/" + id ).Single();
            Assert.Equal( "9 OAK AVE, APT 2, TUCSON, AZ, 85701", (string) history["Address"] );
            Assert.Equal( "555-0202", (string) history["ResidencePhone"] );
        }

        [Fact]
        public void ChangePatientCommunity_moves_the_patient_and_keeps_the_move()
        {
            var id = RegisterPatient();

            // A community change on its own, without an address, is expected to record exactly one
            // move.
            SendOk( new ChangePatientCommunity { MessageId = "c", PatientId = id, CurrentCommunityId = "1", CommunityJoiningDate = new DateTime( 2024, 6, 1 ) } );

            var demographics = Get( "PatientDemographics/" + id );
            Assert.Equal( "BIG COVE", (string) demographics["Address"]["CurrentCommunity"]["Name"] );
            // The joining date sent is read back as DateMoved.
            Assert.Equal( new DateTime( 2024, 6, 1 ), (DateTime) demographics["PreviousCommunities"].Single()["DateMoved"] );
        }

        [Fact]
        public void Emergency_contact_next_of_kin_and_family_are_recorded()
        {
            var id = RegisterPatient();

            // Three messages in one call. The emergency contact is read from the demographics,
            // while next of kin and family are read from the profile.
            SendOk(
                new ChangeEmergencyContactForPatient { MessageId = "e", PatientId = id, Name = "DOE,JANE", RelationShipId = "2", StreetAddressLine1 = "5 BIRCH RD", City = "MESA", StateId = "4", ZipCode = "85201", PhoneNumber = "555-0301" },
                new ChangeNextOfKin { MessageId = "k", PatientId = id, Name = "DOE,JOHN", RelationShipId = "3", StreetAddressLine1 = "6 BIRCH RD", City = "MESA", StateId = "4", ZipCode = "85202", WorkPhone = "555-0402" },
                new ChangePatientFamilyDetail { MessageId = "f", PatientId = id, FathersName = "DOE,SR", FathersBirthStateId = "35", FathersEmployerId = "1", MothersMaidenName = "SMITH,MARY", SpousesEmployerId = "2", NumberInHouseHold = 4, TotalHouseholdIncome = 52000.5, HouseholdIncomePeriodId = "A" } );

            var contact = Get( "PatientDemographics/" + id )["EmergencyContact"];
            Assert.Equal( "DOE,JANE", (string) contact["Name"] );
            Assert.Equal( "SPOUSE", (string) contact["Relationship"]["Name"] );
            var profile = Get( "PatientProfile/" + id );
            Assert.Equal( "CHILD", (string) profile["NextOfKin"]["Relationship"]["Name"] );
            Assert.Equal( "555-0402", (string) profile["NextOfKin"]["WorkPhone"] );
            var family = profile["Family"];
            Assert.Equal( "NEW MEXICO", (string) family["FathersBirthState"]["Name"] );
            Assert.Equal( "ACME CONSTRUCTION", (string) family["FathersEmployer"]["Name"] );
            Assert.Equal( "DESERT FOODS", (string) family["SpousesEmployer"]["Name"] );
            // The fractional income must survive the round trip as a double.
            Assert.Equal( 52000.5, (double) family["TotalHouseholdIncome"] );
            Assert.Equal( "ANNUALLY", (string) family["HouseholdIncomePeriod"]["Name"] );
        }
    }
}
