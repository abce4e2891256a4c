/*
 * Runs the clinic configuration messages end to end against the scheduling host. Each test sends
 * one or more messages through SendOk or Send, then reads the outcome back through the GET paths
 * the screens use and checks the returned JSON tokens. The private helpers at the end do three
 * jobs: they build the access-block request path, stamp a week onto block messages, and pick
 * users, providers, letters and holidays out of those responses. The block tests rely on Week
 * being a Sunday, because Week.AddDays( 1 ) is checked as the Monday block's date. The other tests
 * create their own clinic, so they don't share one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Scheduling.Tests
{
    /// <summary>
    /// The clinic configuration screens: each change sent as the client sends it and read back through the GET
    /// endpoints the screens load.
    /// </summary>
    public class ClinicConfigurationTests : SchedulingTest
    {
        [Fact]
        public void CreateClinic_makes_a_clinic_with_its_resource_and_the_creator_as_a_user()
        {
            // A name unique to this run, so that the name search below can match exactly one
            // clinic.
            var name = UniqueName( "CL" );

            // One message gives one response, and its EntityId is the new clinic's id, which the
            // GET paths below take.
            var clinicId = SendOk( NewClinic( name ) ).Single().EntityId;

            // Single fails if the search finds no clinic or more than one, so the unique name
            // matters here.
            var clinic = Get( "SchedulingClinic/Search/" + name ).Single();
            Assert.Equal( clinicId, (string) clinic["ID"] );
            Assert.True( (bool) clinic["Configurable"] );
            var configuration = Get( "ClinicConfigurationParameters/" + clinicId );
            Assert.Equal( name, (string) configuration["ClinicParameters"]["Name"] );
            // A new clinic starts on the 30-minute display, which agrees with the resource
            // TimeScale of 30 checked below.
            Assert.Equal( "30-MIN", (string) configuration["ClinicParameters"]["DisplayIncrementsPerHour"]["Name"] );
            var user = configuration["ResourceUsers"].Single();
            // The only resource user is user "1", which the test name calls the creator, and that
            // user gets master overbook.
            Assert.Equal( "1", (string) user["User"]["Id"] );
            Assert.True( (bool) user["MasterOverbook"] );
            Assert.Equal( 30, (int) Get( "ClinicResource/" + clinicId )["TimeScale"] );
            // The new clinic shows in the creator's preferred clinics, matched through the
            // resource's HospitalLocation ID, which equals the clinic id.
            Assert.Contains( clinicId, Get( "UserPreferredClinics" ).Select( x => (string) x["Resource"]["HospitalLocation"]["ID"] ) );
        }

        [Fact]
        public void A_clinic_name_in_use_is_refused_and_the_batch_rolled_back()
        {
            // Creates a clinic first, so that its name is already taken when the batch below runs.
            var taken = NewClinic();
            SendOk( taken );
            var first = NewClinic();

            // One batch: a clinic with a fresh name, followed by one reusing the taken name, which
            // is refused.
            var response = Send( first, NewClinic( taken.Name ) );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( "ClinicAlreadyExists", response.ResponseCode );
            // The search for a tail of the first clinic's name comes back empty, which shows the
            // valid first message of the batch was not kept either.
            Assert.Empty( Get( "SchedulingClinic/Search/" + first.Name.Substring( 7 ) ) );
        }

        [Fact]
        public void General_and_scheduling_configuration_change_the_clinic()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            // A fresh name, so the rename can be checked by value.
            var name = UniqueName( "CL" );

            // The general and scheduling changes go in one batch. The general part sets the name,
            // phone, location and ServiceId "M". The scheduling part sets a 15-minute appointment
            // length and DisplayIncrementsPerHourId "4".
            SendOk(
                new ConfigureGeneralClinicParameters { MessageId = "general", ClinicId = clinicId, Name = name, Abbreviation = "GEN", Telephone = "602-555-0199", PhysicalLocation = "BUILDING 2", ProhibitAccessToClinic = false, IncludeOnFileRoomLists = true, ClinicMeetsAtThisFacility = true, DivisionId = "1", InstitutionId = "500", StopCodeId = "1", ServiceId = "M" },
                new ChangeClinicSchedulingConfig { MessageId = "scheduling", ClinicId = clinicId, DisplayIncrementsPerHourId = "4", ClinicServiceCategoryId = "A", LengthOfAppointment = 15, HourClinicDisplayBegins = 7, MaxOverbooksPerDay = 4, AllowableConsecutiveNoShows = 2, MaxDaysForFutureBooking = 90, ScheduleOnHolidays = true, CreateVisitAtCheckin = true, WaitingPeriodForNoShows = 10 } );

            var parameters = Get( "ClinicConfigurationParameters/" + clinicId )["ClinicParameters"];
            Assert.Equal( name, (string) parameters["Name"] );
            Assert.Equal( "602-555-0199", (string) parameters["Telephone"] );
            Assert.Equal( "BUILDING 2", (string) parameters["PhysicalLocation"] );
            // ServiceId "M" reads back as the service named MEDICINE.
            Assert.Equal( "MEDICINE", (string) parameters["Service"]["Name"] );
            Assert.Equal( 15, (int) parameters["LengthOfAppointment"] );
            Assert.Equal( 4, (int) parameters["MaxOverbooksPerDay"] );
            Assert.True( (bool) parameters["ScheduleOnHolidays"] );
            Assert.True( (bool) parameters["CreateVisitAtCheckin"] );
            // A new clinic reports a TimeScale of 30. After this change both the resource endpoint
            // and the GetParameters endpoint report 15.
            Assert.Equal( 15, (int) Get( "ClinicResource/" + clinicId )["TimeScale"] );
            Assert.Equal( 15, (int) Get( "ClinicParameters/GetParameters/" + clinicId + "/new" ).Single()["TimeScale"] );
        }

        [Fact]
        public void Access_blocks_are_added_changed_and_removed()
        {
            // OpenClinic( 2 ) gives a clinic whose weekly pattern has a Monday block of 2
            // SCHEDULED slots, as the asserts below expect.
            var clinicId = OpenClinic( 2 );
            // Blocks are read by the clinic's resource id, not by the clinic id.
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            var monday = Blocks( resourceId, Week ).Single( x => (int) x["DayOfWeek"] == 1 );
            Assert.Equal( 2, (int) monday["Slots"] );
            Assert.Equal( "SCHEDULED", (string) monday["AccessType"]["Name"] );

            // Records the current log length, so the push check below only looks at entries
            // written by this change.
            var log = HostClient.ReadLog().Length;
            // Changes the Monday block to access type "2", from 9 to 11 on Week's Monday, with 3
            // slots. OnWeek stamps the message with Week.
            SendOk( OnWeek( new ChangeAccessBlocks { MessageId = "change", ClinicId = clinicId, AccessBlocks = new List<ChangeAccessBlock> { new ChangeAccessBlock { AccessBlockId = (string) monday["ID"], AccessTypeId = "2", StartDateTime = Week.AddDays( 1 ).AddHours( 9 ), EndDateTime = Week.AddDays( 1 ).AddHours( 11 ), Slots = 3 } } } ) );

            // Reads the week again, because the block's stored values are what is under test.
            monday = Blocks( resourceId, Week ).Single( x => (int) x["DayOfWeek"] == 1 );
            Assert.Equal( 3, (int) monday["Slots"] );
            Assert.Equal( "WALK-IN", (string) monday["AccessType"]["Name"] );
            Assert.Equal( Week.AddDays( 1 ).AddHours( 9 ), (DateTime) monday["StartTime"] );
            // The change is pushed to AccessBlockHub with the resource id, which is how open
            // availability screens hear of it.
            Assert.Contains( "Push AccessBlockHub.All.say({\"ResourceId\":\"" + resourceId + "\"", HostClient.ReadLog().Substring( log ) );

            // Removes the Monday block by the id read back after the change.
            SendOk( OnWeek( new RemoveAccessBlocks { MessageId = "remove", ClinicId = clinicId, AccessBlocks = new List<RemoveAccessBlock> { new RemoveAccessBlock { AccessBlockId = (string) monday["ID"] } } } ) );

            Assert.DoesNotContain( Blocks( resourceId, Week ), x => (int) x["DayOfWeek"] == 1 );
            // Four blocks remain in the week once Monday is gone.
            Assert.Equal( 4, Blocks( resourceId, Week ).Count );
        }

        [Fact]
        public void A_change_of_this_week_only_leaves_the_later_weeks_on_the_pattern()
        {
            var clinicId = OpenClinic();
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            // The week after Week, which only repeats the pattern until it gets blocks of its own.
            var later = Week.AddDays( 7 );

            // As the availability screen sends it for a week that only follows the pattern (its blocks come dated in
            // the pattern's week): the pattern's blocks dated in this week, and the new one (a Saturday morning).
            var blocks = Blocks( resourceId, later ).Select( x => new AddAccessBlock { AccessTypeId = "1", StartDateTime = ( (DateTime) x["StartTime"] ).AddDays( 7 ), EndDateTime = ( (DateTime) x["EndTime"] ).AddDays( 7 ), Slots = 1 } ).ToList();
            // A new block on Saturday, the sixth day after a Sunday week start, from 9 to 10.
            blocks.Add( new AddAccessBlock { AccessTypeId = "1", StartDateTime = later.AddDays( 6 ).AddHours( 9 ), EndDateTime = later.AddDays( 6 ).AddHours( 10 ), Slots = 1 } );
            // The flag marks the change for the later week only, and OnWeek stamps that week onto
            // the message.
            SendOk( OnWeek( new AddAccessBlocks { MessageId = "add", ClinicId = clinicId, WillChangeAffectThisWeekOnly = true, AccessBlocks = blocks }, later ) );

            // The later week holds the five pattern blocks plus the Saturday one. The weeks one
            // and ten weeks after it still show only the five pattern blocks.
            Assert.Equal( 6, Blocks( resourceId, later ).Count );
            Assert.Equal( 5, Blocks( resourceId, later.AddDays( 7 ) ).Count );
            Assert.Equal( 5, Blocks( resourceId, later.AddDays( 70 ) ).Count );
        }

        [Fact]
        public void Changes_of_this_week_only_leave_a_next_week_with_blocks_of_its_own_as_it_is()
        {
            var clinicId = OpenClinic();
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            var later = Week.AddDays( 7 );
            // Reads the pattern week once. The ids of its blocks are reused by the changes below.
            var week = Blocks( resourceId, Week );
            var tuesday = week.Single( x => (int) x["DayOfWeek"] == 2 );
            // Without the this-week-only flag, this gives the later week a Wednesday block (three
            // days after its Sunday) of its own, from 13 to 14.
            SendOk( OnWeek( new AddAccessBlocks { MessageId = "own", ClinicId = clinicId, AccessBlocks = new List<AddAccessBlock> { new AddAccessBlock { AccessTypeId = "1", StartDateTime = later.AddDays( 3 ).AddHours( 13 ), EndDateTime = later.AddDays( 3 ).AddHours( 14 ), Slots = 1 } } }, later ) );

            // Three this-week-only changes to Week: Monday is removed, a Saturday block is added,
            // and Tuesday gets 3 slots.
            SendOk( OnWeek( new RemoveAccessBlocks { MessageId = "remove", ClinicId = clinicId, WillChangeAffectThisWeekOnly = true, AccessBlocks = new List<RemoveAccessBlock> { new RemoveAccessBlock { AccessBlockId = (string) week.Single( x => (int) x["DayOfWeek"] == 1 )["ID"] } } } ) );
            SendOk( OnWeek( new AddAccessBlocks { MessageId = "add", ClinicId = clinicId, WillChangeAffectThisWeekOnly = true, AccessBlocks = new List<AddAccessBlock> { new AddAccessBlock { AccessTypeId = "1", StartDateTime = Week.AddDays( 6 ).AddHours( 13 ), EndDateTime = Week.AddDays( 6 ).AddHours( 14 ), Slots = 1 } } } ) );
            SendOk( OnWeek( new ChangeAccessBlocks { MessageId = "change", ClinicId = clinicId, WillChangeAffectThisWeekOnly = true, AccessBlocks = new List<ChangeAccessBlock> { new ChangeAccessBlock { AccessBlockId = (string) tuesday["ID"], AccessTypeId = "1", StartDateTime = (DateTime) tuesday["StartTime"], EndDateTime = (DateTime) tuesday["EndTime"], Slots = 3 } } } ) );

            // Week now runs Tuesday to Saturday: Monday is gone and Saturday has been added.
            Assert.Equal( new[] { 2, 3, 4, 5, 6 }, Blocks( resourceId, Week ).Select( x => (int) x["DayOfWeek"] ).OrderBy( x => x ) );
            // The later week keeps only its own Wednesday block, and none of Week's changes were
            // copied into it.
            Assert.Equal( new[] { 3 }, Blocks( resourceId, later ).Select( x => (int) x["DayOfWeek"] ) );
        }

        [Fact]
        public void A_change_of_the_blocks_reaches_a_later_week_already_loaded()
        {
            var clinicId = OpenClinic();
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            var later = Week.AddDays( 7 );
            // Loads the later week with the version "first" and keeps the Version the host
            // returns, as a client that has the week on screen would.
            var held = (string) Get( BlocksPath( resourceId, later, "first" ) ).Single()["Version"];
            var monday = Blocks( resourceId, Week ).Single( x => (int) x["DayOfWeek"] == 1 );

            // Without the this-week-only flag, removing Monday changes the pattern that the later
            // week repeats.
            SendOk( OnWeek( new RemoveAccessBlocks { MessageId = "remove", ClinicId = clinicId, AccessBlocks = new List<RemoveAccessBlock> { new RemoveAccessBlock { AccessBlockId = (string) monday["ID"] } } } ) );

            // The later week repeats the changed one: a client holding its version is not told its copy is current.
            var reloaded = Get( BlocksPath( resourceId, later, held ) ).Single();
            // Asking again with the held version gets a new Version and the blocks themselves,
            // four of them now that Monday is gone.
            Assert.NotEqual( held, (string) reloaded["Version"] );
            Assert.Equal( 4, reloaded["AccessBlocks"].Count() );
        }

        [Fact]
        public void A_temporary_block_closes_part_of_a_day()
        {
            var clinicId = OpenClinic();
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            // Two days after the Sunday, so Tuesday.
            var tuesday = Week.AddDays( 2 );

            // Closes 9 to 10 on Tuesday. This message takes the week bounds directly, not through
            // OnWeek.
            SendOk( new AddAvailabilityTemporaryBlock { MessageId = "block", ClinicId = clinicId, StartOfBlockDateTime = tuesday.AddHours( 9 ), EndOfBlockDateTime = tuesday.AddHours( 10 ), WeekStartDateTime = Week, WeekEndDateTime = Week.AddDays( 6 ) } );

            // Each Tuesday block becomes "startHour-endHour". Sorted as strings, "10-12" comes
            // before "8-9".
            var blocks = Blocks( resourceId, Week ).Where( x => (int) x["DayOfWeek"] == 2 ).Select( x => ( (DateTime) x["StartTime"] ).Hour + "-" + ( (DateTime) x["EndTime"] ).Hour ).OrderBy( x => x );
            // The Tuesday block is split around the closed hour into 8–9 and 10–12.
            Assert.Equal( new[] { "10-12", "8-9" }, blocks );
            // The following week still has its single Tuesday block, so the temporary block stays
            // within its week.
            Assert.Single( Blocks( resourceId, Week.AddDays( 7 ) ), x => (int) x["DayOfWeek"] == 2 );
        }

        [Fact]
        public void Access_types_are_added_and_changed()
        {
            var name = UniqueName( "AT" );

            // R, G and B are the access type's colour parts. The response's EntityId is the new
            // type's id.
            var id = SendOk( new AddAccessType { MessageId = "add", Name = name, R = 1, G = 2, B = 3 } ).Single().EntityId;
            var added = Get( "AccessType/Search/" + name ).Single();
            Assert.Equal( id, (string) added["ID"] );
            Assert.Equal( 3, (int) added["B"] );
            // An access type added without PreventAccess reads back with it false.
            Assert.False( (bool) added["PreventAccess"] );

            // Changes the name, colour, PreventAccess and Inactive in one message.
            SendOk( new ChangeAccessType { MessageId = "change", AccessTypeId = id, Name = name + "X", R = 9, G = 9, B = 9, PreventAccess = true, Inactive = true } );

            var changed = Get( "AccessType/" + id );
            Assert.Equal( name + "X", (string) changed["Name"] );
            Assert.True( (bool) changed["PreventAccess"] );
            Assert.True( (bool) changed["Inactive"] );
        }

        [Fact]
        public void Holidays_are_added_edited_and_removed()
        {
            // A random weekday far ahead, so this holiday cannot clash with another test's date.
            var date = HolidayDate();
            var name = UniqueName( "HOLIDAY " );

            var id = SendOk( new AddHoliday { MessageId = "add", HolidayName = name, HolidayDate = date } ).Single().EntityId;
            Assert.Equal( date, (DateTime) Holiday( date.Year, name )["DateTime"] );
            Assert.Equal( name, (string) Get( "FederalHolidays/" + id )["Name"] );
            Assert.Contains( name, Get( "FederalHolidays/Search/" + date.Year ).Select( x => (string) x["Name"] ) );
            // A second holiday on the same date is refused and gets no entity id.
            var again = Send( new AddHoliday { MessageId = "again", HolidayName = "SAME DAY", HolidayDate = date } );
            Assert.Equal( ResponseType.ContainsErrors, again.ResponseType );
            Assert.Null( again.EntityId );

            // The edit renames the holiday and moves it one day later, and it is then found under
            // the new name.
            SendOk( new EditHoliday { MessageId = "edit", HolidayId = id, HolidayName = name + " MOVED", HolidayDate = date.AddDays( 1 ) } );
            Assert.Equal( date.AddDays( 1 ), (DateTime) Holiday( date.Year, name + " MOVED" )["DateTime"] );

            SendOk( new RemoveHoliday { MessageId = "remove", HolidayId = id } );
            // Holiday returns null once no holiday of that name is left in the year.
            Assert.Null( Holiday( date.Year, name + " MOVED" ) );
        }

        [Fact]
        public void Resource_groups_are_added_and_changed()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            var name = UniqueName( "GROUP" );

            // Creates the group with the clinic's resource as its one GrouvellaTos entry.
            var groupId = SendOk( new AddResourceGroup { MessageId = "add", Name = name, GrouvellaTosAdded = new List<string> { resourceId } } ).Single().EntityId;

            Assert.Equal( name, (string) Get( "SchedulingResourceGroup/Search/" + name ).Single()["Name"] );
            Assert.Equal( resourceId, (string) Get( "SchedulingResourceGroup/" + groupId )["GrouvellaTos"].Single()["ID"] );
            // The resource also lists the group, so the link can be read from both sides.
            Assert.Equal( name, (string) Get( "ClinicResource/" + clinicId )["SchedulingResourceGroups"].Single()["Name"] );

            // ResourceGroupId is a long, so the string EntityId is parsed here. long.Parse throws
            // on a non-numeric id.
            SendOk( new ChangeResourceGroup { MessageId = "change", ResourceGroupId = long.Parse( groupId ), Name = name + "X", InactivationDate = new DateTime( 2099, 1, 1 ) } );

            var group = Get( "SchedulingResourceGroup/" + groupId );
            Assert.Equal( name + "X", (string) group["Name"] );
            Assert.Equal( new DateTime( 2099, 1, 1 ), (DateTime) group["InactivationDate"] );
            // After a change that names no GrouvellaTos, the group lists none.
            Assert.Empty( group["GrouvellaTos"] );
        }

        [Fact]
        public void Clinic_users_are_added_changed_and_removed()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;

            // Adds user "10" with only CanModifyAppointments set.
            SendOk( new AddClinicUsers { MessageId = "add", ClinicId = clinicId, ClinicUsers = new List<AddClinicUser> { new AddClinicUser { UserId = "10", CanModifyAppointments = true } } } );
            var user = ClinicUsers( clinicId ).Single( x => (string) x["User"]["Id"] == "10" );
            Assert.True( (bool) user["CanModifyAppointments"] );
            // A flag not sent reads back false.
            Assert.False( (bool) user["CanOverbook"] );

            // Sending AddClinicUsers again for the same user updates that user. The response shows
            // CanOverbook set and CanModifyAppointments false again, since it was not sent this
            // time.
            SendOk( new AddClinicUsers { MessageId = "change", ClinicId = clinicId, ClinicUsers = new List<AddClinicUser> { new AddClinicUser { UserId = "10", CanOverbook = true } } } );
            user = ClinicUsers( clinicId ).Single( x => (string) x["User"]["Id"] == "10" );
            Assert.True( (bool) user["CanOverbook"] );
            Assert.False( (bool) user["CanModifyAppointments"] );

            // ClinicUserId carries the user id "10" here.
            SendOk( new RemoveClinicUsers { MessageId = "remove", ClinicId = clinicId, ClinicUsers = new List<RemoveClinicUser> { new RemoveClinicUser { ClinicUserId = "10" } } } );
            // Only the creator, user "1", is left.
            Assert.Equal( new[] { "1" }, ClinicUsers( clinicId ).Select( x => (string) x["User"]["Id"] ) );
        }

        [Fact]
        public void The_availability_screen_lists_the_clinic_users_as_they_change()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            // The availability screen reads its users by the resource id, not the clinic id.
            var path = "AvailibilityConfigurationParameter/" + Get( "ClinicResource/" + clinicId )["ID"];
            // At first only the creator is listed.
            Assert.Single( Get( path )["ResourceUsers"] );

            SendOk( new AddClinicUsers { MessageId = "add", ClinicId = clinicId, ClinicUsers = new List<AddClinicUser> { new AddClinicUser { UserId = "10", CanOverbook = true } } } );

            // The added user shows on the availability screen without any further step.
            Assert.Contains( "10", Get( path )["ResourceUsers"].Select( x => (string) x["User"]["Id"] ) );
        }

        [Fact]
        public void Synchronizing_gives_a_user_who_may_overbook_the_regular_overbook_level()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            SendOk( new AddClinicUsers { MessageId = "add", ClinicId = clinicId, ClinicUsers = new List<AddClinicUser> { new AddClinicUser { UserId = "10", CanOverbook = true } } } );

            // The overbook users the first synchronization records bring the removed user back on the second.
            SendOk(
                new SynchronizeBsdxResource { MessageId = "bsdx", HospitalLocationId = clinicId },
                new RemoveClinicUsers { MessageId = "remove", ClinicId = clinicId, ClinicUsers = new List<RemoveClinicUser> { new RemoveClinicUser { ClinicUserId = "10" } } },
                new SynchronizeRpmsClinic { MessageId = "rpms", HospitalLocationId = clinicId } );

            // User "10" is back after the second synchronization, with CanOverbook but without
            // MasterOverbook.
            var user = ClinicUsers( clinicId ).Single( x => (string) x["User"]["Id"] == "10" );
            Assert.True( (bool) user["CanOverbook"] );
            Assert.False( (bool) user["MasterOverbook"] );
        }

        [Fact]
        public void A_clinic_assigned_to_a_user_is_among_the_users_clinics_once()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            var resourceId = (string) Get( "ClinicResource/" + clinicId )["ID"];
            // A second client with its own login, disposed at the end of the block. Its preferred
            // clinics are the ones read below.
            using ( var clerk = new HostClient() )
            {
                clerk.Login( "SCHED1234", "SCHEDULE#1" );

                // The assignment is sent through the test's main client, while the result is read
                // through the second client.
                SendOk( new AssignClinic { MessageId = "assign", ClinicId = clinicId, UserId = "10" } );
                Assert.Contains( resourceId, Get( clerk, "UserPreferredClinics" ).Select( x => (string) x["Resource"]["ID"] ) );

                // Assigning the same clinic to the same user again is refused with this response
                // code.
                var again = Send( new AssignClinic { MessageId = "again", ClinicId = clinicId, UserId = "10" } );
                Assert.Equal( "UserAlreadyAssignedToResource", again.ResponseCode );

                // RemoveClinicAssignment takes the clinic id in its ResourceId field.
                SendOk( new RemoveClinicAssignment { MessageId = "remove", ResourceId = clinicId, UserId = "10" } );
                // After the removal the resource is gone from the second client's preferred
                // clinics.
                Assert.DoesNotContain( resourceId, Get( clerk, "UserPreferredClinics" ).Select( x => (string) x["Resource"]["ID"] ) );
            }
        }

        [Fact]
        public void Clinic_providers_are_added_made_default_and_removed()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;

            // Adds provider "2" as non-default and provider "3" as the default.
            SendOk( new AddClinicProviders { MessageId = "add", ClinicId = clinicId, ClinicProviders = new List<AddClinicProvider> { new AddClinicProvider { ProviderId = "2", DefaultProvider = false }, new AddClinicProvider { ProviderId = "3", DefaultProvider = true } } } );
            var providers = Providers( clinicId );
            // DefaultProvider is read as bool?, so a missing or null value counts as not default.
            // Only "3" is default.
            Assert.Equal( new[] { "3" }, providers.Where( x => (bool?) x["DefaultProvider"] == true ).Select( x => (string) x["Provider"]["Id"] ) );

            var second = providers.Single( x => (string) x["Provider"]["Id"] == "2" );
            // Setting "2" as default leaves it as the only default, so "3" is no longer marked.
            SendOk( new SetDefaultClinicProvider { MessageId = "default", ClinicId = clinicId, ClinicProviderId = (string) second["ID"], ProviderId = "2" } );
            Assert.Equal( new[] { "2" }, Providers( clinicId ).Where( x => (bool?) x["DefaultProvider"] == true ).Select( x => (string) x["Provider"]["Id"] ) );

            // Removes provider "2" by its clinic-provider id, which is the ID of the entry, not
            // the provider id.
            SendOk( new RemoveClinicProviders { MessageId = "remove", ClinicId = clinicId, ClinicProviders = new List<RemoveClinicProvider> { new RemoveClinicProvider { ClinicProviderId = (string) second["ID"] } } } );
            Assert.Equal( new[] { "3" }, Providers( clinicId ).Select( x => (string) x["Provider"]["Id"] ) );
            // The GetParameters endpoint lists the same remaining provider.
            Assert.Equal( new[] { "3" }, Get( "ClinicParameters/GetParameters/" + clinicId + "/new" ).Single()["ClinicParameters"]["Providers"].Select( x => (string) x["Provider"]["Id"] ) );
        }

        [Fact]
        public void Letters_are_added_changed_and_given_to_a_clinic()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            var name = UniqueName( "LETTER " );

            // Adds a letter of type "P" whose opening text has two lines. EntityId is the new
            // letter's id.
            var letterId = SendOk( new AddLetter { MessageId = "add", Name = name, TypeId = "P", InitialSectionOfLetter = "Dear patient,\r\nyou have an appointment.", FinalSectionOfLetter = "Regards" } ).Single().EntityId;
            var letter = Letter( letterId );
            Assert.Equal( name, (string) letter["Name"] );
            Assert.Equal( "P", (string) letter["Type"]["Code"] );
            // Contains rather than Equal, so only the text of the second line is checked.
            Assert.Contains( "you have an appointment.", (string) letter["InitialSectionOfLetter"] );

            // Changes every field, including the type to "N" and GreetingsToParents to true.
            SendOk( new ChangeLetter { MessageId = "change", LetterId = letterId, Name = name + " 2", TypeId = "N", GreetingsToParents = true, InitialSectionOfLetter = "You missed it.", FinalSectionOfLetter = "Call us" } );
            letter = Letter( letterId );
            Assert.Equal( name + " 2", (string) letter["Name"] );
            Assert.True( (bool) letter["GreetingsToParents"] );
            Assert.Equal( "You missed it.", (string) letter["InitialSectionOfLetter"] );
            Assert.Equal( "Call us", (string) letter["FinalSectionOfLetter"] );

            // Gives the clinic letter "1" before appointments and the new letter for no-shows.
            SendOk( new ChangeClinicLetters { MessageId = "letters", ClinicId = clinicId, PreAppointmentLetterId = "1", NoShowLetterId = letterId } );
            var parameters = Get( "ClinicConfigurationParameters/" + clinicId )["ClinicParameters"];
            // The clinic parameters hold the letter ids as strings.
            Assert.Equal( "1", (string) parameters["PreAppointmentLetter"] );
            Assert.Equal( letterId, (string) parameters["NoShowLetter"] );
        }

        [Fact]
        public void Synchronizing_takes_the_appointment_length_from_the_resource()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            // Sets the appointment length to 45 with DisplayIncrementsPerHourId "2".
            SendOk( new ChangeClinicSchedulingConfig { MessageId = "scheduling", ClinicId = clinicId, DisplayIncrementsPerHourId = "2", LengthOfAppointment = 45, MaxOverbooksPerDay = 1 } );

            // One batch: create a clinic resource, then synchronize both ways.
            SendOk(
                new CreateClinicResource { MessageId = "resource", ClinicId = clinicId },
                new SynchronizeRpmsClinic { MessageId = "rpms", HospitalLocationId = clinicId },
                new SynchronizeBsdxResource { MessageId = "bsdx", HospitalLocationId = clinicId } );

            // The clinic still has a single resource after CreateClinicResource.
            Assert.Single( Get( "SchedulingClinic/Search/" + Get( "ClinicResource/" + clinicId )["Name"] ).Single()["Resources"] );
            // After synchronizing, the length is 30, not the 45 set above.
            Assert.Equal( 30, (int) Get( "ClinicConfigurationParameters/" + clinicId )["ClinicParameters"]["LengthOfAppointment"] );
        }

        /// <summary>The access blocks of the resource's week as the availability screen loads them.</summary>
        private List<JToken> Blocks( string resourceId, DateTime weekStart )
        {
            // A new Guid as the held version never matches the host's, so the host always returns
            // the blocks. The response has one entry, and its AccessBlocks list is returned.
            return Get( BlocksPath( resourceId, weekStart, Guid.NewGuid().ToString() ) ).Single()["AccessBlocks"].ToList();
        }

        /// <summary>The request of the week's blocks by a client holding the version.</summary>
        private static string BlocksPath( string resourceId, DateTime weekStart, string version )
        {
            // The path is resource id, the week's first and last day (start plus six) as
            // yyyy-MM-dd, then the version the client holds.
            return "AccessBlocks/GetAccessBlock/" + resourceId + "/" + weekStart.ToString( "yyyy-MM-dd" ) + "/" + weekStart.AddDays( 6 ).ToString( "yyyy-MM-dd" ) + "/" + version;
        }

        /// <summary>The message, set on the week that starts at weekStart (default: Week).</summary>
        private static T OnWeek<T>( T message, DateTime? weekStart = null ) where T : IMessage
        {
            // Without a weekStart the message is set on Week.
            var start = weekStart ?? Week;
            // dynamic lets any message with WeekStartDateTime and WeekEndDateTime be stamped. A
            // type without them fails at run time with a binder exception.
            dynamic change = message;
            change.WeekStartDateTime = start;
            change.WeekEndDateTime = start.AddDays( 6 );
            // Returns the same instance, so the call can wrap a message inline inside SendOk.
            return message;
        }

        private JToken ClinicUsers( string clinicId )
        {
            // The clinic's users come from the configuration parameters' ResourceUsers.
            return Get( "ClinicConfigurationParameters/" + clinicId )["ResourceUsers"];
        }

        private JToken Providers( string clinicId )
        {
            // The providers come from the configuration parameters, under ClinicParameters.
            return Get( "ClinicConfigurationParameters/" + clinicId )["ClinicParameters"]["Providers"];
        }

        private JToken Letter( string letterId )
        {
            // Reads every letter and picks the one with the id. Single throws if it is missing.
            return Get( "Letter" ).Single( x => (string) x["ID"] == letterId );
        }

        private JToken Holiday( int year, string name )
        {
            // SingleOrDefault returns null when the year has no holiday with that name, which the
            // removal check relies on.
            return Get( "FederalHolidays/GetHolidaysByYear/" + year ).SingleOrDefault( x => (string) x["Name"] == name );
        }

        /// <summary>A weekday far ahead that no other test uses.</summary>
        private static DateTime HolidayDate()
        {
            // Masking with int.MaxValue makes the hash non-negative, and the modulo keeps the date
            // within 50000 days after the start of the year 2200.
            var date = new DateTime( 2200, 1, 1 ).AddDays( ( Guid.NewGuid().GetHashCode() & int.MaxValue ) % 50000 );
            // A weekend date moves two days ahead: Saturday to Monday, Sunday to Tuesday.
            return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday ? date.AddDays( 2 ) : date;
        }
    }
}
