using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// A test signed in as the seeded user, with the patients and numbers it needs made unique, so that tests of
    /// every project can run at once against one database.
    /// </summary>
    public abstract class PatientProfileTest : IDisposable
    {
        protected readonly HostClient Host = new HostClient();

        protected PatientProfileTest()
        {
            Host.Login( "BRINO1234", "BRINOTEC#1" );
        }

        /// <summary>GET as the client sends it, with the division added.</summary>
        protected JToken Get( string path )
        {
            return Host.Get( path + ( path.Contains( "?" ) ? "&" : "?" ) + "div=" + Host.Division );
        }

        /// <summary>Sends the messages as one batch and returns its single response or the batch's error.</summary>
        protected MessageResponse Send( params IMessage[] messages )
        {
            return Host.Send( messages ).Last();
        }

        /// <summary>Sends the messages as one batch, each of which must succeed.</summary>
        protected void SendOk( params IMessage[] messages )
        {
            var responses = Host.Send( messages );
            Assert.All( responses, x => Assert.True( x.ResponseType == ResponseType.Success, x.MessageId + ": " + x.ResponseCode ) );
        }

        /// <summary>A number of the given digits (the first not 0), different each call.</summary>
        protected static string Digits( int count )
        {
            var value = BitConverter.ToUInt64( Guid.NewGuid().ToByteArray(), 0 );
            return ( 1 + value % 9 ).ToString() + ( value / 9 ).ToString( "D20" ).Substring( 21 - count );
        }

        /// <summary>A last name of capital letters, different each call.</summary>
        protected static string UniqueName()
        {
            return "PP" + new string( Guid.NewGuid().ToByteArray().Take( 8 ).Select( x => (char) ( 'A' + x % 26 ) ).ToArray() );
        }

        /// <summary>A registration as the registration screen sends it, with a unique name, SSN and health record number.</summary>
        protected RegisterPatient NewRegistration()
        {
            return new RegisterPatient
            {
                MessageId = "register",
                LastName = UniqueName(),
                FirstName = "ALPHA",
                SocialSecurityNumber = Digits( 9 ),
                GenderId = "F",
                DateOfBirth = new DateTime( 1980, 5, 6 ),
                HealthRecordNumber = Digits( 6 ),
                EligibilityStatusId = "D",
                BeneficiaryId = "1",
                DivisionId = Host.Division.ToString()
            };
        }

        /// <summary>Registers a patient through RegisterPatient and returns its id.</summary>
        protected string RegisterPatient( Action<RegisterPatient> change = null )
        {
            var message = NewRegistration();
            if ( change != null )
            {
                change( message );
            }

            var response = Send( message );
            Assert.Equal( ResponseType.Success, response.ResponseType );
            return response.EntityId;
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
