/*
 * Checks what the scheduling read endpoints answer, each fetched as JSON through the base test's
 * Get helper. The endpoints cover code tables, division site parameters, holiday lists, resource
 * searches, waiting lists, versioned clinic parameters and the setup-check page. Seeded tables and
 * clinics are read as they stand. Tests that need their own clinic open one first and then read it
 * back by its id, so no test depends on data another test wrote.
 */
using System;
using System.Linq;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Scheduling.Tests
{
    /// <summary>
    /// The lists and settings the scheduling screens load (the code tables and the clinics of the seed data, or a
    /// clinic the test makes).
    /// </summary>
    public class QueryTests : SchedulingTest
    {
        [Fact]
        public void The_code_lists_of_the_schedule_come_from_their_files()
        {
            Assert.Contains( "CHECKED IN", Get( "AppointmentStatus" ).Select( x => (string) x["Name"] ) );
            // The reason is looked up by name and must be unique, because Single throws on zero or
            // on several matches.
            Assert.Equal( "P", (string) Get( "CancellationReasons" ).Single( x => (string) x["Name"] == "PATIENT REQUEST" )["Type"]["Id"] );
            Assert.Contains( "PRE-APPOINTMENT", Get( "LetterType" ).Select( x => (string) x["Name"] ) );
            Assert.Contains( "APPOINTMENT REMINDER", Get( "Letter" ).Select( x => (string) x["Name"] ) );
        }

        [Fact]
        public void The_site_parameters_are_those_of_the_facilitys_division()
        {
            Assert.Equal( "1", (string) Get( "GarralinSchedulingParameters/500" )["Division"]["ID"] );
            Assert.Equal( 30, (int) Get( "GarralinSchedulingParameters/500" )["WaitingPeriodForNoshows"] );
            // A facility number with no parameters answers a JSON null token rather than an empty
            // object or an error.
            Assert.Equal( JTokenType.Null, Get( "GarralinSchedulingParameters/999" ).Type );
        }

        [Fact]
        public void The_federal_holidays_of_this_year_are_offered()
        {
            var holidays = Get( "AddHoliday/Search/~all" );

            // The count must be exactly ten and every date must fall Monday to Friday, so a
            // holiday that lands on a weekend has to be answered with a weekday date.
            Assert.Equal( 10, holidays.Count() );
            Assert.All( holidays, x => Assert.Equal( DateTime.Today.Year, ( (DateTime) x["DateTime"] ).Year ) );
            Assert.All( holidays, x => Assert.InRange( ( (DateTime) x["DateTime"] ).DayOfWeek, DayOfWeek.Monday, DayOfWeek.Friday ) );
            Assert.Contains( "Thanksgiving Day", holidays.Select( x => (string) x["Name"] ) );
        }

        [Fact]
        public void The_federal_holidays_of_the_searched_year_are_offered()
        {
            var holidays = Get( "AddHoliday/Search/2031" );

            // The expected day is the fourth Thursday of that November, which checks that a
            // searched year is used rather than the current one.
            Assert.Equal( new DateTime( 2031, 11, 27 ), (DateTime) holidays.Single( x => (string) x["Name"] == "Thanksgiving Day" )["DateTime"] );
        }

        [Fact]
        public void A_new_clinics_resource_is_found_by_every_resource_search()
        {
            var clinicId = OpenClinic();
            var resource = Get( "ClinicResource/" + clinicId );
            var name = (string) resource["Name"];

            // The search text is the name with its first seven characters cut off, so the name
            // must have at least seven characters, and Single needs exactly one resource to match
            // that text.
            Assert.Equal( (string) resource["ID"], (string) Get( "GrouvellaTo/Search/" + name.Substring( 7 ) ).Single()["ID"] );
            Assert.Contains( (string) resource["CombinedId"], Get( "SchedulingResource/SearchByDivision/~all" ).Select( x => (string) x["CombinedId"] ) );

            // The configuration is keyed by the resource ID, not the clinic id. It must carry the
            // resource's own name, a time scale of 30, five access blocks and a single resource
            // user.
            var availability = Get( "AvailibilityConfigurationParameter/" + resource["ID"] );
            Assert.Equal( name, (string) availability["Name"] );
            Assert.Equal( 30, (int) availability["TimeScale"] );
            Assert.Equal( 5, availability["AccessBlocks"].Count() );
            Assert.Equal( "1", (string) availability["ResourceUsers"].Single()["User"]["Id"] );
        }

        [Fact]
        public void The_waiting_lists_of_the_clinics_are_listed()
        {
            var clinicId = OpenClinic();
            SendOk( new AddPatientToWaitingList { MessageId = "add", PatientId = NewPatient(), ResourceId = clinicId, PriorityId = "2", ReasonAddedToListId = "1" } );

            // The first Single needs exactly one waiting list for the new clinic, and
            // Assert.Single needs exactly one item on it after the one add.
            Assert.Single( Get( "WaitingList" ).Single( x => (string) x["Clinic"]["ID"] == clinicId )["WaitListItems"] );
        }

        [Fact]
        public void Clinic_parameters_answer_nothing_to_a_client_holding_the_current_version()
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            // A version of "none" makes the endpoint answer the full parameter set as a
            // one-element list, and that element's Version is what a client would keep.
            var parameters = Get( "ClinicParameters/GetParameters/" + clinicId + "/none" ).Single();
            var version = (string) parameters["Version"];

            // Sending the current version back answers an empty list, while any other version
            // string answers the current parameters again.
            Assert.Empty( Get( "ClinicParameters/GetParameters/" + clinicId + "/" + version ) );
            Assert.Equal( version, (string) Get( "ClinicParameters/GetParameters/" + clinicId + "/old" ).Single()["Version"] );

            // After the change, asking with the version the client still holds must return new
            // parameters under a new version, and TimeScale must follow the sent
            // LengthOfAppointment of 20.
            SendOk( new ChangeClinicSchedulingConfig { MessageId = "change", ClinicId = clinicId, DisplayIncrementsPerHourId = "3", LengthOfAppointment = 20, MaxOverbooksPerDay = 1 } );
            var changed = Get( "ClinicParameters/GetParameters/" + clinicId + "/" + version ).Single();
            Assert.NotEqual( version, (string) changed["Version"] );
            Assert.Equal( 20, (int) changed["TimeScale"] );
        }

        [Fact]
        public void The_setup_check_finds_the_scheduling_routines()
        {
            // The page is fetched without logging in, so it must be reachable anonymously.
            using ( var anonymous = new HostClient() )
            {
                var page = anonymous.GetText( "web/SetupChecks" );

                foreach ( var check in new[] { "Add Holiday", "Remove Holiday", "Available Slots", "Access Blocks", "Config Access Blocks" } )
                {
                    // The match is on the raw HTML of the row, so a change to the cell markup or
                    // colour style fails this even when the check passes.
                    Assert.Contains( "BSDX Scheduling " + check + "</td><td><span style=\"color: green;\">Complete", page );
                }
            }
        }
    }
}
