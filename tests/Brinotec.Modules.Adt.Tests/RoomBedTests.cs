/*
 * Tests room-bed configuration through ADT messages and the room-bed, ward and available-bed
 * queries. Beds come from NewBedMessage, whose names are reused to search for the bed and to cause
 * name collisions. Wards come from NewWard with a given number of beds. The rule tests send a
 * refused message in one batch with another message via Send. They then check that the response
 * names the rule, that the refused change did not apply and that the other message left nothing
 * behind.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>Room-bed configuration: creating beds one by one or in bulk, changing them, taking them out of and back into service, and their rules.</summary>
    public class RoomBedTests : AdtTest
    {
        [Fact]
        public void CreateRoomBed_makes_a_bed_the_ward_can_assign()
        {
            // The ward starts with no beds, so the new bed must be its only available one.
            var ward = NewWard( 0 );
            // The assertions below expect the description and phone that NewBedMessage fills in.
            var message = NewBedMessage( ward.Id );

            var id = SendOk( message );

            var bed = Get( "RoomBed/" + id );
            Assert.Equal( message.Name, (string) bed["Name"] );
            Assert.Equal( "PRIVATE", (string) bed["Description"]["Name"] );
            Assert.Equal( "555-0100", (string) bed["BedPhone"] );
            Assert.Equal( ward.Id, (string) bed["Wards"].Single()["ID"] );
            Assert.False( (bool) bed["CurrentlyOutOfService"] );
            Assert.Equal( id, (string) Get( "RoomBed/Search/" + message.Name ).Single()["ID"] );
            Assert.Equal( id, (string) Get( "AvailableBeds/" + ward.Id ).Single()["ID"] );
        }

        [Fact]
        public void CreateRoomBedBulk_makes_a_bed_for_each_room_and_suffix_and_skips_names_in_use()
        {
            // The ward starts empty, so only the beds the bulk message links to it count.
            var ward = NewWard( 0 );
            var prefix = UniqueName( "R" );
            // This bed is created first, outside the ward, under a name the bulk message will also
            // produce.
            var existing = NewBedMessage();
            existing.Name = prefix + "2-B";
            var existingId = SendOk( existing );

            // Rooms 1 to 2 times suffixes A and B give four names, prefix1-A, 1-B, 2-A and 2-B.
            // Because 2-B exists, only three are new.
            SendOk( new CreateRoomBedBulk { MessageId = "bulk", Prefix = prefix, RoomNumberStart = 1, RoomNumberEnd = 2, SuffixString = "A,B", DescriptionId = "3", WardLocationId = ward.Id } );

            var beds = Get( "RoomBed/Search/" + prefix );
            Assert.Equal( new[] { "1-A", "1-B", "2-A", "2-B" }.Select( x => prefix + x ), beds.Select( x => (string) x["Name"] ).OrderBy( x => x ) );
            // The existing bed keeps its ID, so it was skipped and not replaced.
            Assert.Equal( existingId, (string) beds.Single( x => (string) x["Name"] == existing.Name )["ID"] );
            // Only the three new beds are linked to the ward. Each is available and shows
            // DescriptionId "3" as SEMI-PRIVATE.
            Assert.Equal( 3, Get( "WardBeds/" + ward.Id )["Beds"].Count() );
            Assert.All( Get( "AvailableBeds/" + ward.Id ), x => Assert.Equal( "SEMI-PRIVATE", (string) x["Description"]["Name"] ) );
        }

        [Fact]
        public void ChangeRoomBed_renames_the_bed_and_changes_the_wards_that_can_assign_it()
        {
            var ward = NewWard( 1 );
            var other = NewWard( 0 );
            // The ID of the ward-to-bed link is read first, because ChangeRoomBed removes links by
            // that ID.
            var link = (string) Get( "WardsWhichCanAssign/" + ward.Beds[0] ).Single()["ID"];
            var name = UniqueName( "B" );

            // One message adds the other ward and removes the old link. DescriptionId "4" comes
            // back as ISOLATION.
            SendOk( new ChangeRoomBed
            {
                MessageId = "change", RoomBedId = ward.Beds[0].ToString(), Name = name, DescriptionId = "4", BedPhone = "555-0199",
                WardsWhichCanAssign = { other.Id }, RemovedWardsWhichCanAssign = { link }
            } );

            var bed = Get( "RoomBed/" + ward.Beds[0] );
            Assert.Equal( name, (string) bed["Name"] );
            Assert.Equal( "ISOLATION", (string) bed["Description"]["Name"] );
            Assert.Equal( "555-0199", (string) bed["BedPhone"] );
            Assert.Equal( other.Id, (string) bed["Wards"].Single()["ID"] );
            Assert.Equal( other.Id, (string) Get( "WardsWhichCanAssign/" + ward.Beds[0] ).Single()["Ward"]["ID"] );
            // The original ward no longer lists the bed.
            Assert.Empty( Get( "WardBeds/" + ward.Id )["Beds"] );
        }

        [Fact]
        public void InactivateBed_takes_the_bed_out_of_service_and_ReactivateBed_returns_it()
        {
            var ward = NewWard( 1 );
            var bed = ward.Beds[0].ToString();

            // SendOk returns the ID of the out-of-service record, which ReactivateBed later takes
            // as OutOfServiceDateId.
            var outOfService = SendOk( new InactivateBed { MessageId = "inactivate", RoomBedId = bed, OutOfServiceDate = DateTime.Today.AddDays( -2 ), OutOfServiceReasonId = "1", Comments = "LEAKING PIPE" } );
            var inactive = Get( "RoomBed/" + bed );
            Assert.True( (bool) inactive["CurrentlyOutOfService"] );
            var date = inactive["OutOfServiceDates"].Single();
            Assert.Equal( DateTime.Today.AddDays( -2 ), (DateTime) date["DateOutOfService"] );
            Assert.Equal( "MAINTENANCE", (string) date["Reason"]["Name"] );
            Assert.Equal( "LEAKING PIPE", (string) date["Comment"] );
            // The ward's only bed is out of service, so it has no available beds and counts one
            // out of service.
            Assert.Empty( Get( "AvailableBeds/" + ward.Id ) );
            Assert.Equal( 1, (int) Get( "WardBeds/" + ward.Id )["BedsOutOfService"] );
            // An admission to that bed is refused with a text response code.
            Assert.Equal( "Room-bed is out of service.", Send( AdmitMessage( NewPatient(), ward, 0, UniqueDay() ) ).ResponseCode );

            SendOk( new ReactivateBed { MessageId = "reactivate", RoomBedId = bed, OutOfServiceDateId = outOfService, ReturnToServiceDate = DateTime.Today, Comments = "FIXED" } );
            var active = Get( "RoomBed/" + bed );
            Assert.False( (bool) active["CurrentlyOutOfService"] );
            // The existing record gains its return date rather than a second record being added.
            Assert.Equal( DateTime.Today, (DateTime) active["OutOfServiceDates"].Single()["ReturnToServiceDate"] );
            Assert.Single( Get( "AvailableBeds/" + ward.Id ) );
        }

        [Fact]
        public void A_bed_name_in_use_refuses_a_new_or_renamed_bed_and_rolls_the_batch_back()
        {
            var taken = NewBedMessage();
            SendOk( taken );
            var ward = NewWardMessage();
            var duplicate = NewBedMessage();
            duplicate.Name = taken.Name;

            // The batch holds a new ward and a bed with a taken name. The empty ward search shows
            // the ward's creation was rolled back with the refused bed.
            var response = Send( ward, duplicate );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "RoomBedAlreadyCreated", response.ResponseCode );
            Assert.Empty( Get( "WardLocations/Search/" + ward.Name ) );

            var bed = NewBedMessage();
            var id = SendOk( bed );
            // Renaming another bed to the taken name is refused the same way, and the bed keeps
            // its own name.
            response = Send( new ChangeRoomBed { MessageId = "rename", RoomBedId = id, Name = taken.Name, DescriptionId = "2" } );
            Assert.Equal( "RoomBedAlreadyCreated", response.ResponseCode );
            Assert.Equal( bed.Name, (string) Get( "RoomBed/" + id )["Name"] );
        }

        [Fact]
        public void An_occupied_bed_is_not_taken_out_of_service()
        {
            var ward = NewWard( 1 );
            // Bed 0 is occupied by a fresh admission.
            Admit( NewPatient(), ward, 0, UniqueDay() );

            var response = Send( new InactivateBed { MessageId = "inactivate", RoomBedId = ward.Beds[0].ToString(), OutOfServiceDate = DateTime.Today, OutOfServiceReasonId = "1" } );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "RoomBedIsOccupied", response.ResponseCode );
            // No out-of-service record was written for the refused request.
            Assert.Empty( Get( "RoomBed/" + ward.Beds[0] )["OutOfServiceDates"] );
        }
    }
}
