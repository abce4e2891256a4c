/*
 * Drives the ADT module's ward configuration by sending messages to the host and then reading its
 * resources back. It covers a created or changed ward and its bed links, authorized beds set from
 * authorization dates, the inpatient ward parameters, the refusal of a duplicate ward name, and
 * the per-ward bed statistics. Each test builds its own ward and beds through the AdtTest helpers;
 * only the duplicate-name test reuses a name, and it does so on purpose. SendOk answers ids as
 * strings, so they are parsed wherever a message wants a long.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>Ward configuration: creating and changing wards, their beds and authorized beds, the inpatient ward parameters, and the ward name rule.</summary>
    public class WardConfigurationTests : AdtTest
    {
        /// <summary>
        /// One ward is checked through several resources: WardBeds for the definition, service,
        /// print order, hospital location and beds, WardsWhichCanAssign from the bed's side, and
        /// both name searches.
        /// </summary>
        [Fact]
        public void CreateWard_makes_the_ward_location_definition_and_bed_links()
        {
            // The bed must exist first because the ward message links beds by id. RoomBedList
            // holds longs, hence the parse of the string id.
            var bed = long.Parse( SendOk( NewBedMessage() ) );
            var message = NewWardMessage();
            message.IcuScuWard = true;
            message.NumberOfIcuScuBeds = 3;
            message.RoomBedList.Add( bed );

            var id = SendOk( message );

            var ward = Get( "WardBeds/" + id );
            Assert.Equal( message.Name, (string) ward["Name"] );
            Assert.Equal( message.Abbreviation, (string) ward["WardDefinition"]["Abbreviation"] );
            Assert.True( (bool) ward["WardDefinition"]["IcuScuWard"] );
            Assert.Equal( 3, (int) ward["WardDefinition"]["NumberOfIcuScuBeds"] );
            // Neither NServ nor the print order is set in this test, so these asserts pin whatever
            // the create path or NewWardMessage supplies.
            Assert.Equal( "MEDICINE", (string) ward["NServ"]["Name"] );
            Assert.Equal( 9, (double) ward["GlOrder"] );
            Assert.Equal( message.Name, (string) ward["HospitalLocationFilePointer"]["Name"] );
            Assert.Equal( bed, (long) ward["Beds"].Single()["ID"] );
            // OperatingBeds counts the one linked bed.
            Assert.Equal( 1, (int) ward["OperatingBeds"] );
            // The link is checked from the bed's side too: exactly one ward can assign this bed.
            Assert.Equal( id, (string) Get( "WardsWhichCanAssign/" + bed ).Single()["Ward"]["ID"] );
            Assert.Equal( id, (string) Get( "WardLocations/Search/" + message.Name ).Single()["ID"] );
            Assert.Equal( message.Name, (string) Get( "WardLocations/" + id )["Name"] );
            Assert.Equal( id, (string) Get( "WardLocationsConfiguration/Search/" + message.Name ).Single()["ID"] );
        }

        [Fact]
        public void ChangeWard_renames_the_ward_moves_its_beds_and_pushes_the_change()
        {
            // NewWard(2) gives a ward with two linked beds. In the same ChangeWard the first bed
            // is removed and a fresh bed is added.
            var ward = NewWard( 2 );
            var bed = long.Parse( SendOk( NewBedMessage() ) );
            var name = UniqueName( "W" );

            // The ids S and 1 are expected to read back as SURGERY and YES below.
            SendOk( new ChangeWard
            {
                MessageId = "ward", WardId = ward.Id, Name = name, Abbreviation = "CHG", DivisionId = DivisionId, NServId = "S", SeriouslyIllId = "1", PrintOrder = 2.5,
                ProgressiveCareUnit = true, NumberOfPcuBeds = 4, AddedRoomBedList = { bed }, RemovedRoomBedList = { ward.Beds[0] }
            } );

            var changed = Get( "WardBeds/" + ward.Id );
            Assert.Equal( name, (string) changed["Name"] );
            Assert.Equal( "CHG", (string) changed["WardDefinition"]["Abbreviation"] );
            Assert.Equal( 4, (int) changed["WardDefinition"]["NumberOfPcuBeds"] );
            Assert.Equal( "SURGERY", (string) changed["NServ"]["Name"] );
            Assert.Equal( "YES", (string) changed["SeriouslyIll"]["Name"] );
            Assert.Equal( 2.5, (double) changed["GlOrder"] );
            Assert.Equal( name, (string) changed["HospitalLocationFilePointer"]["Name"] );
            // Bed ids are sorted before comparing, so read order doesn't matter. The expectation
            // assumes the bed created later has the larger id.
            Assert.Equal( new[] { ward.Beds[1], bed }, changed["Beds"].Select( x => (long) x["ID"] ).OrderBy( x => x ) );
            // The removed bed loses its ward link entirely, so no ward can assign it any more.
            Assert.Empty( Get( "WardsWhichCanAssign/" + ward.Beds[0] ) );
            // The change is also pushed to clients. The host log must show a call on
            // WardConfigurationHub carrying the ward location id as JSON.
            Assert.Contains( "Push WardConfigurationHub.All.say({\"WardLocationId\":\"" + ward.Id + "\"})", HostClient.ReadLog() );
        }

        [Fact]
        public void Authorization_dates_set_the_authorized_beds_of_the_ward()
        {
            var ward = NewWard( 1 );

            // Adding a date sets AuthorizedBeds to its count, 6 here. The reply is the date's id,
            // which the change below needs.
            var dateId = SendOk( new AddAuthorizationDateToWard { MessageId = "authorize", WardLocationId = ward.Id, DateOfAuthorization = new DateTime( 2020, 1, 1 ), BedTypeId = "A", NumberOfBeds = 6 } );
            Assert.Equal( 6, (int) Get( "WardBeds/" + ward.Id )["AuthorizedBeds"] );

            // Changing the same date replaces its day, bed type and count: AuthorizedBeds follows
            // to 8, and the single date shows bed type P read back as PEDIATRIC.
            SendOk( new ChangeAuthorizationDateOnWard { MessageId = "change", AuthorizationDateId = dateId, WardLocationId = ward.Id, DateOfAuthorization = new DateTime( 2020, 2, 1 ), BedTypeId = "P", NumberOfBeds = 8 } );
            var changed = Get( "WardBeds/" + ward.Id );
            Assert.Equal( 8, (int) changed["AuthorizedBeds"] );
            var date = changed["WardDefinition"]["AuthorizationDates"].Single();
            Assert.Equal( "PEDIATRIC", (string) date["BedType"]["Name"] );
            Assert.Equal( 8, (int) date["NumberOfBeds"] );
            Assert.Equal( new DateTime( 2020, 2, 1 ), (DateTime) date["DateOfAuthorization"] );
        }

        [Fact]
        public void A_second_authorization_date_of_the_same_day_replies_with_its_own_id()
        {
            var ward = NewWard( 1 );
            var day = new DateTime( 2020, 1, 1 );
            var first = SendOk( new AddAuthorizationDateToWard { MessageId = "first", WardLocationId = ward.Id, DateOfAuthorization = day, BedTypeId = "A", NumberOfBeds = 6 } );

            // A second date on the same day is a separate entry. It must answer its own id, not
            // the first's, and that id must hold the count 8.
            var second = SendOk( new AddAuthorizationDateToWard { MessageId = "second", WardLocationId = ward.Id, DateOfAuthorization = day, BedTypeId = "P", NumberOfBeds = 8 } );

            Assert.NotEqual( first, second );
            var dates = Get( "WardBeds/" + ward.Id )["WardDefinition"]["AuthorizationDates"];
            Assert.Equal( 8, (int) dates.Single( x => (string) x["ID"] == second )["NumberOfBeds"] );
        }

        [Fact]
        public void Inpatient_ward_parameters_are_created_and_changed_for_a_ward()
        {
            var ward = NewWard( 0 );
            // Before any parameters exist, the read still answers a record with ID 0 rather than
            // failing.
            Assert.Equal( 0, (long) Get( "InpatientWardParameters/" + ward.Id )["ID"] );

            // The create answers the parameters' id as a string, which the change below parses.
            var id = SendOk( new CreateInpatientWardParameters
            {
                MessageId = "create", WardId = long.Parse( ward.Id ), DefaultStartDateCalculationId = "N", LabelForWardStaffId = "1", LabelForPharmacyId = "0",
                DaysUntilStopDatetime = 7, TimeOfDayThatOrdersStop = 1200, StartTimeFor24HourMar = 700, StopTimeForMar = 600, DaysNewLabelsLast = 3,
                WardLabelPrinter = "WARDPRT", PharmacyLabelPrinter = "RXPRT", MarHeaderLabels = true, MarOrderSelectionDefault = "A", DaysUntilStopForOneTime = 1
            } );
            var parameters = Get( "InpatientWardParameters/" + ward.Id );
            Assert.Equal( id, (string) parameters["ID"] );
            Assert.Equal( 7, (int) parameters["DaysUntilStopDatetime"] );
            Assert.Equal( "WARDPRT", (string) parameters["WardLabelPrinter"] );
            // Id N reads back as NOW here, and C reads back as CLOSEST after the change.
            Assert.Equal( "NOW", (string) parameters["DefaultStartDateCalculation"]["Name"] );

            // The change names both the parameters record and the ward. Fields it leaves out, such
            // as the MAR times, are not checked afterwards.
            SendOk( new ChangeInpatientWardParameters
            {
                MessageId = "change", InpatientWardParametersId = long.Parse( id ), WardId = long.Parse( ward.Id ), DefaultStartDateCalculationId = "C", LabelForWardStaffId = "0",
                LabelForPharmacyId = "1", DaysUntilStopDatetime = 14, WardLabelPrinter = "WARD2", PharmacyLabelPrinter = "RX2", SelfMedInOrderEntry = true
            } );
            parameters = Get( "InpatientWardParameters/" + ward.Id );
            Assert.Equal( 14, (int) parameters["DaysUntilStopDatetime"] );
            Assert.Equal( "WARD2", (string) parameters["WardLabelPrinter"] );
            Assert.Equal( "CLOSEST", (string) parameters["DefaultStartDateCalculation"]["Name"] );
            Assert.True( (bool) parameters["SelfMedInOrderEntry"] );
        }

        [Fact]
        public void A_ward_name_taken_refuses_the_ward_and_rolls_the_batch_back()
        {
            var ward = NewWardMessage();
            SendOk( ward );
            var bed = NewBedMessage();
            var duplicate = NewWardMessage();
            duplicate.Name = ward.Name;

            // The bed and the duplicate ward go in one Send, bed first. Refusing the ward must
            // also undo the bed, so no bed of that name exists afterwards.
            var response = Send( bed, duplicate );

            // The batch answers ContainsErrors with WardNameTaken as its code instead of throwing.
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "WardNameTaken", response.ResponseCode );
            Assert.Empty( Get( "RoomBed/Search/" + bed.Name ) );
            // The first ward is untouched: its name still finds exactly one ward location.
            Assert.Single( Get( "WardLocations/Search/" + ward.Name ) );
        }

        [Fact]
        public void Ward_statistics_count_the_total_occupied_out_of_service_and_available_beds()
        {
            // Of three beds, bed 0 is occupied, bed 1 is out of service since yesterday, and bed 2
            // stays free. So each count below is 1 out of a total of 3.
            var ward = NewWard( 3 );
            Admit( NewPatient(), ward, 0, UniqueDay() );
            SendOk( new InactivateBed { MessageId = "inactivate", RoomBedId = ward.Beds[1].ToString(), OutOfServiceDate = DateTime.Today.AddDays( -1 ), OutOfServiceReasonId = "1" } );
            var name = (string) Get( "WardBeds/" + ward.Id )["Name"];

            // The statistics list every ward, so the ward's name is read first and used to pick
            // its row.
            var statistics = Get( "WardLocationsConfiguration/GetWardStatistics" ).Single( x => (string) x["WardName"] == name );

            Assert.Equal( 3, (int) statistics["TotalBedCount"] );
            Assert.Equal( 1, (int) statistics["OccupiedCount"] );
            Assert.Equal( 1, (int) statistics["OutOfServiceCount"] );
            Assert.Equal( 1, (int) statistics["AvailableBedCount"] );
        }
    }
}
