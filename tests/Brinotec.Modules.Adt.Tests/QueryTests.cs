/*
 * Checks the read side of the ADT module: inpatient lists queried with OData filter, order and top
 * options, the available-bed list, and the lookup and reference-data endpoints. Each test either
 * builds its own stays with the base's helpers or reads seeded code tables, then compares the IDs
 * or names the endpoints return.
 */
using System;
using System.Linq;
using Brinotec.Modules.Adt.Messages;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>The ADT lists the client queries with OData options, its lookups and its reference data.</summary>
    public class QueryTests : AdtTest
    {
        [Fact]
        public void The_inpatient_lists_filter_the_open_and_discharged_stays_of_a_ward()
        {
            // The ward has three beds. One patient stays in bed 0, another is admitted an hour
            // later to bed 1 and discharged the next day, and bed 2 stays empty.
            var ward = NewWard( 3 );
            var day = UniqueDay();
            var open = Admit( NewPatient(), ward, 0, day );
            var patient = NewPatient();
            var discharged = Admit( patient, ward, 1, day.AddHours( 1 ) );
            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( discharged ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = day.AddDays( 1 ), FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );

            // Stays with no current ward are filtered out before the ward ID is compared, so only
            // the open stay is listed.
            Assert.Equal( new[] { open }, Get( "CurrentInpatientAdmission?$filter=CurrentWardLocation ne null and CurrentWardLocation/ID eq " + ward.Id ).Select( x => (string) x["ID"] ) );
            Assert.Equal( new[] { discharged }, Get( "InpatientAdmissions/GetDischargedMovements/search?$filter=WardLocation/ID eq " + ward.Id + "&$orderby=Datetime desc&$top=10" ).Select( x => (string) x["ID"] ) );
            // Ordered by Datetime descending, the discharged stay, admitted an hour later, comes
            // before the open one.
            Assert.Equal( new[] { discharged, open }, Get( "InpatientAdmissions?$filter=WardLocation/ID eq " + ward.Id + "&$orderby=Datetime desc" ).Select( x => (string) x["ID"] ) );
            // Bed 0 is taken, bed 1 was freed by the discharge and bed 2 was never used.
            var available = Get( "AvailableBeds/0" ).Select( x => (long) x["ID"] ).ToList();
            Assert.DoesNotContain( ward.Beds[0], available );
            Assert.Contains( ward.Beds[1], available );
            Assert.Contains( ward.Beds[2], available );
        }

        [Fact]
        public void The_lookups_return_their_code_tables()
        {
            // Sorting makes the comparison independent of the order the endpoint returns the codes
            // in.
            Assert.Equal( new[] { "01", "02", "07", "20" }, Get( "DischargeStatus" ).Select( x => (string) x["Code"] ).OrderBy( x => x ) );
            Assert.Equal( new[] { "DIRECT", "TRANSFER IN" }, Get( "FacilityMovementType/1" ).Select( x => (string) x["Name"] ).OrderBy( x => x ) );
            Assert.Equal( "REGULAR", (string) Get( "FacilityMovementType/Search/REG" ).Single()["Name"] );
            Assert.Equal( "101", (string) Get( "TransferFacility/Search/COUNTY" ).Single()["ID"] );
            Assert.Contains( "ASHEET", Get( "AdtForms/Search/~all" ).Select( x => (string) x["Name"] ) );
            Assert.Contains( "BRINOTEC SATELLITE HOSPITAL", Get( "AdtMedicalCenterDivisions/Search/~all" ).Select( x => (string) x["Name"] ) );
            Assert.Equal( "PRIVATE", (string) Get( "RoomBedDescription/2" )["Name"] );
            Assert.Equal( "SEMI-PRIVATE", (string) Get( "RoomBedDescription/Search/SEMI" ).Single()["Name"] );
            // IsReadmit answers with a string, "1" for 16 and "0" for 12.
            Assert.Equal( "1", (string) Get( "IsReadmit/16" ) );
            Assert.Equal( "0", (string) Get( "IsReadmit/12" ) );
        }
    }
}
