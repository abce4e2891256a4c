/*
 * Quick-registers a patient, then queries the record notification endpoint by region to check
 * which notification codes it reports and with what status. The first test supplies community and
 * family details after the first check and queries the PRO region again, expecting two codes to
 * clear while one stays. The second test inserts site rows that make race required, reads the race
 * notification's status, and removes those rows in a finally block.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Common.Tests;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// The patient record checks (GET PatientRecordNotification/{id}/{region}) on an incomplete record.
    /// </summary>
    public class RecordCheckTests : PatientProfileTest
    {
        [Fact]
        public void An_incomplete_record_reports_what_is_missing_until_it_is_given()
        {
            // A five-year-old with a no-SSN reason and a unique last name gives a fresh,
            // incomplete record whose returned entity id keys every later query.
            var response = Send( new QuickRegisterPatient { MessageId = "quick", LastName = UniqueName(), FirstName = "KID", GenderId = "M", DateOfBirth = DateTime.Today.AddYears( -5 ), ReasonForNoSsnId = "1", DivisionId = Host.Division.ToString(), HealthRecordNumber = Digits( 6 ) } );
            Assert.Equal( ResponseType.Success, response.ResponseType );
            var id = response.EntityId;

            var codes = Get( "PatientRecordNotification/" + id + "/ALL" ).Select( x => (string) x["NotificationId"] ).ToList();
            // parents of a minor, eligibility, beneficiary, tribe, blood quantum, community, marital status, race
            Assert.Superset( new[] { "035", "055", "054", "056", "057", "048", "008", "052" }.ToHashSet(), codes.ToHashSet() );
            Assert.DoesNotContain( "007", codes );
            Assert.DoesNotContain( "009", codes );
            // The ADT query must return no rows tagged PRO, so results for one region do not carry
            // notifications of another.
            Assert.Empty( Get( "PatientRecordNotification/" + id + "/ADT" ).Where( x => (string) x["Region"] == "PRO" ) );

            SendOk(
                new ChangePatientCommunity { MessageId = "c", PatientId = id, CurrentCommunityId = "1", CommunityJoiningDate = DateTime.Today },
                new ChangePatientFamilyDetail { MessageId = "f", PatientId = id, FathersName = "DAD,BIG", FathersEmployerId = "1" } );

            // 008 should still be reported because neither message sent above supplies it.
            codes = Get( "PatientRecordNotification/" + id + "/PRO" ).Select( x => (string) x["NotificationId"] ).ToList();
            Assert.DoesNotContain( "048", codes );
            Assert.DoesNotContain( "035", codes );
            Assert.Contains( "008", codes );
        }

        [Fact]
        public void A_site_that_requires_race_counts_a_missing_race_as_an_error()
        {
            var id = Send( new QuickRegisterPatient { MessageId = "quick", LastName = UniqueName(), FirstName = "ADULT", GenderId = "F", DateOfBirth = DateTime.Today.AddYears( -40 ), ReasonForNoSsnId = "1", DivisionId = Host.Division.ToString(), HealthRecordNumber = Digits( 6 ) } ).EntityId;
            // The second row points at the first through its '500||2' key and names RACE.
            Database.Scalar( "insert into bmw.mandatory_fields_site_9009061c9009061_11 values ('500||2', 2, '500', 'VA PATIENT'); " +
                             "insert into bmw.required_field_name_9009061_11c9009061_1101 values ('500||2||1', 1, '500||2', 'RACE', '1')" );
            try
            {
                var race = Get( "PatientRecordNotification/" + id + "/PRO" ).Single( x => (string) x["NotificationId"] == "052" );
                // Both sides are cast to int so the enum and the stored status compare by value.
                Assert.Equal( (int) RecordNotificationStatus.Error, (int) race["Status"] );
            }
            finally
            {
                // The row referring to '500||2' is deleted first; the finally block runs even when
                // an assert fails, so the requirement does not carry into other tests.
                Database.Scalar( "delete from bmw.required_field_name_9009061_11c9009061_1101 where rowid = '500||2||1'; " +
                                 "delete from bmw.mandatory_fields_site_9009061c9009061_11 where rowid = '500||2'" );
            }
        }
    }
}
