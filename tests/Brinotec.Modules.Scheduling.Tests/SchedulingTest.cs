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
    /// A test signed in as the seeded user (a scheduling supervisor), with its own clinics and patients made through
    /// the program's commands, so that tests of every project can run at once against one database.
    /// </summary>
    public abstract class SchedulingTest : IDisposable
    {
        protected readonly HostClient Host = new HostClient();

        /// <summary>The Sunday of next week: the week a new clinic's blocks are set on (later weeks repeat them).</summary>
        protected static readonly DateTime Week = DateTime.Today.AddDays( 7 - (int) DateTime.Today.DayOfWeek );

        /// <summary>Monday of that week, 09:00: inside the 08:00-12:00 block of a clinic opened by OpenClinic.</summary>
        protected static readonly DateTime Monday9 = Week.AddDays( 1 ).AddHours( 9 );

        protected SchedulingTest()
        {
            Host.Login( "BRINO1234", "BRINOTEC#1" );
        }

        /// <summary>GET as the client sends it, with the division added.</summary>
        protected JToken Get( string path )
        {
            return Get( Host, path );
        }

        protected static JToken Get( HostClient host, string path )
        {
            return host.Get( path + ( path.Contains( "?" ) ? "&" : "?" ) + "div=" + host.Division );
        }

        /// <summary>Sends the messages as one batch and returns its last response (the batch's error if one failed).</summary>
        protected MessageResponse Send( params IMessage[] messages )
        {
            return Host.Send( messages ).Last();
        }

        /// <summary>Sends the messages as one batch, each of which must succeed, and returns the responses.</summary>
        protected List<MessageResponse> SendOk( params IMessage[] messages )
        {
            var responses = Host.Send( messages );
            Assert.All( responses, x => Assert.True( x.ResponseType == ResponseType.Success, x.MessageId + ": " + x.ResponseType + " " + x.ResponseCode ) );
            return responses;
        }

        /// <summary>A name of capital letters, different each call.</summary>
        protected static string UniqueName( string prefix = "SCH" )
        {
            return prefix + new string( Guid.NewGuid().ToByteArray().Take( 8 ).Select( x => (char) ( 'A' + x % 26 ) ).ToArray() );
        }

        /// <summary>A clinic as the create-clinic screen sends it: 30-minute slots, 2 overbooks a day.</summary>
        protected static CreateClinic NewClinic( string name = null )
        {
            return new CreateClinic
            {
                MessageId = "create",
                Name = name ?? UniqueName( "CLINIC " ),
                Abbreviation = "TST",
                StopCodeId = "1",
                DivisionId = "1",
                InstitutionId = "500",
                DisplayIncrementsPerHourId = "2",
                ClinicMeetsAtThisFacility = true,
                LengthOfAppointment = 30,
                MaxOverbooksPerDay = 2,
                MaxDaysForFutureBooking = 365,
                AllowableConsecutiveNoShows = 3
            };
        }

        /// <summary>
        /// Creates a clinic and gives it, from next week on, a block of the given places every weekday 08:00-12:00
        /// (access type SCHEDULED); returns the clinic's id.
        /// </summary>
        protected string OpenClinic( int slots = 1 )
        {
            var clinicId = SendOk( NewClinic() ).Single().EntityId;
            SendOk( new AddAccessBlocks
            {
                MessageId = "blocks",
                ClinicId = clinicId,
                WeekStartDateTime = Week,
                WeekEndDateTime = Week.AddDays( 6 ),
                AccessBlocks = Enumerable.Range( 1, 5 ).Select( day => new AddAccessBlock
                {
                    AccessTypeId = "1",
                    StartDateTime = Week.AddDays( day ).AddHours( 8 ),
                    EndDateTime = Week.AddDays( day ).AddHours( 12 ),
                    Slots = slots
                } ).ToList()
            } );
            return clinicId;
        }

        /// <summary>Registers a patient through QuickRegisterPatient and returns its id.</summary>
        protected string NewPatient()
        {
            return SendOk( new QuickRegisterPatient
            {
                MessageId = "patient",
                LastName = UniqueName(),
                FirstName = "PAT",
                GenderId = "F",
                DateOfBirth = new DateTime( 1970, 1, 1 ),
                ReasonForNoSsnId = "1",
                DivisionId = Host.Division.ToString(),
                AutoGenerateHrn = true
            } ).Single().EntityId;
        }

        /// <summary>An appointment as the schedule sends it for a slot of the given places (the block's).</summary>
        protected static ScheduleAppointment Appointment( string patientId, string clinicId, DateTime time, bool overbook = false, int slots = 1 )
        {
            return new ScheduleAppointment
            {
                MessageId = "schedule",
                PatientId = patientId,
                ClinicId = clinicId,
                AppointmentDateTime = time,
                LengthOfAppointment = 30,
                PurposeOfVisitId = "3",
                NumberOfSlots = slots,
                Overbook = overbook
            };
        }

        /// <summary>The appointments the clinic's schedule lists (Appointment $filter on the clinic).</summary>
        protected JToken ClinicAppointments( string clinicId )
        {
            return Get( "Appointment?$filter=ClinicId eq '" + clinicId + "'" );
        }

        /// <summary>The appointments the patient's Appointments tab lists.</summary>
        protected JToken PatientAppointments( string patientId )
        {
            return Get( "Appointment?$filter=PatientId eq '" + patientId + "'&patient=" + patientId );
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
