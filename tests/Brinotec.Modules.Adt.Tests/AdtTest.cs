using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brinotec.Common.Messages;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>
    /// A test signed in as the seeded user that makes its own wards, beds and patients through the program's
    /// commands, so that tests of every project can run at once against one database.
    /// </summary>
    public abstract class AdtTest : IDisposable
    {
        /// <summary>The seeded medical center division (institution 500) the wards belong to.</summary>
        protected const string DivisionId = "1";

        /// <summary>Seeded codes: facility movement types (1 direct admission, 4 interward transfer, 20 provider/specialty
        /// change; the regular discharge by its GARRALIN CODE 1, as the discharge popup sends it), treating specialty 101,
        /// providers 2 and 3.</summary>
        protected const long DirectAdmission = 1, InterwardTransfer = 4;
        protected const string RegularDischarge = "1", Specialty = "101", Provider = "2", OtherProvider = "3";

        protected readonly HostClient Host = new HostClient();

        protected AdtTest()
        {
            Host.Login( "BRINO1234", "BRINOTEC#1" );
        }

        /// <summary>GET as the client sends it, with the division added; each {"$ref"} replaced by the object it names.</summary>
        protected JToken Get( string path )
        {
            var answer = Host.Get( path + ( path.Contains( "?" ) ? "&" : "?" ) + "div=" + Host.Division );
            var all = answer is JContainer ? ( (JContainer) answer ).DescendantsAndSelf().OfType<JObject>().ToList() : new List<JObject>();
            var objects = all.Where( x => x["$id"] != null ).ToDictionary( x => (string) x["$id"] );
            foreach ( var reference in all.Where( x => x["$ref"] != null ) )
            {
                reference.Replace( objects[(string) reference["$ref"]].DeepClone() );
            }
            return answer;
        }

        /// <summary>Sends the messages as one batch and returns its last response or the batch's error.</summary>
        protected MessageResponse Send( params IMessage[] messages )
        {
            return Host.Send( messages ).Last();
        }

        /// <summary>Sends the messages as one batch, each of which must succeed; returns the last response's entity id.</summary>
        protected string SendOk( params IMessage[] messages )
        {
            var responses = Host.Send( messages );
            Assert.All( responses, x => Assert.True( x.ResponseType == ResponseType.Success, x.MessageId + ": " + x.ResponseCode ) );
            return responses.Last().EntityId;
        }

        /// <summary>Capital letters after the prefix, different each call.</summary>
        protected static string UniqueName( string prefix = "AT" )
        {
            return prefix + new string( Guid.NewGuid().ToByteArray().Take( 8 ).Select( x => (char) ( 'A' + x % 26 ) ).ToArray() );
        }

        /// <summary>A number of the given digits (the first not 0), different each call.</summary>
        protected static string Digits( int count )
        {
            var value = BitConverter.ToUInt64( Guid.NewGuid().ToByteArray(), 0 );
            return ( 1 + value % 9 ).ToString() + ( value / 9 ).ToString( "D20" ).Substring( 21 - count );
        }

        /// <summary>A ward of the division, as the ward configuration screen creates it.</summary>
        protected CreateWard NewWardMessage()
        {
            var name = UniqueName( "W" );
            return new CreateWard { MessageId = "ward", Name = name, Abbreviation = name.Substring( 0, 5 ), DivisionId = DivisionId, NServId = "M", SeriouslyIllId = "0", NumberOfAdultMedicalBeds = 2, PrintOrder = 9 };
        }

        /// <summary>Creates a ward and the given number of beds the ward can assign; returns the ward id and bed ids.</summary>
        protected Ward NewWard( int beds = 2 )
        {
            var ward = new Ward { Id = SendOk( NewWardMessage() ) };
            for ( var i = 0; i < beds; i++ )
            {
                ward.Beds.Add( long.Parse( SendOk( NewBedMessage( ward.Id ) ) ) );
            }
            return ward;
        }

        /// <summary>A room-bed with a unique name that the given wards can assign.</summary>
        protected static CreateRoomBed NewBedMessage( params string[] wardIds )
        {
            return new CreateRoomBed { MessageId = "bed", Name = UniqueName( "B" ), DescriptionId = "2", BedPhone = "555-0100", WardsWhichCanAssign = wardIds.ToList() };
        }

        /// <summary>Registers a patient through PatientProfile's RegisterPatient and returns its id.</summary>
        protected string NewPatient()
        {
            return SendOk( new RegisterPatient
            {
                MessageId = "register", LastName = UniqueName( "ADT" ), FirstName = "ECHO", SocialSecurityNumber = Digits( 9 ), GenderId = "M",
                DateOfBirth = new DateTime( 1970, 1, 2 ), HealthRecordNumber = Digits( 6 ), EligibilityStatusId = "D", BeneficiaryId = "1",
                DivisionId = Host.Division.ToString()
            } );
        }

        /// <summary>An admission as the admit screen sends it.</summary>
        protected static AdmitPatient AdmitMessage( string patientId, Ward ward, int bed, DateTime when )
        {
            return new AdmitPatient
            {
                MessageId = "admit", PatientId = patientId, AdmissionDateTime = when, FacilityMovementTypeId = DirectAdmission, FacilityTreatingSpecialtyId = Specialty,
                WardLocationId = long.Parse( ward.Id ), RoomBedId = ward.Beds[bed], ShortDiagnosis = "FEVER", Diagnosis = "FEVER OF UNKNOWN ORIGIN",
                AdmissionTypeUb04Id = "1", AdmissionSourceUb04Id = "7", AttendingPhysicianId = Provider, AdmittingProviderId = Provider
            };
        }

        /// <summary>Admits the patient to the ward's bed; returns the admission id.</summary>
        protected string Admit( string patientId, Ward ward, int bed, DateTime when )
        {
            return SendOk( AdmitMessage( patientId, ward, bed, when ) );
        }

        private static int days = new Random().Next( 1400 );

        /// <summary>A day in the past ten days apart from those of the other tests of the run (the dashboard counts a day's movements).</summary>
        protected static DateTime UniqueDay()
        {
            return new DateTime( 1980, 1, 1 ).AddDays( 10 * ( Interlocked.Increment( ref days ) % 1400 ) );
        }

        public void Dispose()
        {
            Host.Dispose();
        }

        /// <summary>A ward made by a test and its beds.</summary>
        protected class Ward
        {
            public string Id;
            public readonly List<long> Beds = new List<long>();
        }
    }
}
