using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Testing;
using Newtonsoft.Json.Linq;
using Xunit;
using RegisterPatient = Brinotec.Modules.PatientProfile.Messages.RegisterPatient;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// A test signed in as the seeded user. Each test registers the patients it changes, so that tests of every
    /// project can run at once against one database; the seeded patients (90-seed-insurance.sql) are only read.
    /// </summary>
    public abstract class InsuranceTest : IDisposable
    {
        /// <summary>INSURED,ALICE of the seed: Medicare, private insurance, AOB/ROI, MSP, guarantor, TPL, WC, case, authorization, sequence.</summary>
        protected const string Alice = "301";

        /// <summary>RAILWAY,CAROL of the seed: active railroad retirement (insurer 1).</summary>
        protected const string Carol = "303";

        /// <summary>Insurers of the seeds: BLUE SHIELD (private, full address), MEDICARE, RAILROAD RETIREMENT, AZ MEDICAID.</summary>
        protected const long BlueShield = 3, Medicare = 2, Railroad = 1, Medicaid = 302;

        protected readonly HostClient Host = new HostClient();

        protected InsuranceTest()
        {
            Host.Login( "BRINO1234", "BRINOTEC#1" );
        }

        /// <summary>
        /// GET as the client sends it, with the division added; an object the host's formatter wrote once and then
        /// named by {"$ref": id} is put back in each place, as the client's deserializer does, and the $id names dropped.
        /// </summary>
        protected JToken Get( string path )
        {
            var result = Host.Get( path + ( path.Contains( "?" ) ? "&" : "?" ) + "div=" + Host.Division );
            var named = result.SelectTokens( "$..['$id']" ).ToDictionary( x => (string) x, x => x.Parent.Parent );
            // an object put back may name others in turn (a few passes, so a cycle cannot hold the test)
            for ( var pass = 0; pass < 4; pass++ )
            {
                Refs( result ).ForEach( x => x.Replace( named[(string) x["$ref"]].DeepClone() ) );
            }
            result.SelectTokens( "$..['$id']" ).Select( x => x.Parent ).ToList().ForEach( x => x.Remove() );
            return result;
        }

        private static List<JToken> Refs( JToken token )
        {
            return token.SelectTokens( "$..['$ref']" ).Select( x => (JToken) x.Parent.Parent ).ToList();
        }

        /// <summary>Sends the messages as one batch and returns its last response (the batch's error if one failed).</summary>
        protected MessageResponse Send( params IMessage[] messages )
        {
            return Host.Send( messages ).Last();
        }

        /// <summary>Sends the messages as one batch, each of which must succeed; returns the entity id of the last.</summary>
        protected string SendOk( params IMessage[] messages )
        {
            var responses = Host.Send( messages );
            Assert.All( responses, x => Assert.True( x.ResponseType == ResponseType.Success, x.MessageId + ": " + x.ResponseCode ) );
            Assert.Equal( messages.Length, responses.Count );
            return responses.Last().EntityId;
        }

        /// <summary>A batch that must fail with the code: the error is its only response.</summary>
        protected void SendFails( string code, params IMessage[] messages )
        {
            var response = Host.Send( messages ).Single();
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Equal( code, response.ResponseCode );
        }

        /// <summary>Capital letters, different each call.</summary>
        protected static string Unique( string prefix )
        {
            return prefix + new string( Guid.NewGuid().ToByteArray().Take( 8 ).Select( x => (char) ( 'A' + x % 26 ) ).ToArray() );
        }

        /// <summary>Search text as the client's DataEncoder sends it: "&amp;" and "." as their "`~" tokens.</summary>
        protected static string Encoded( string text )
        {
            return text.Replace( "&", "`~4F" ).Replace( ".", "`~5F" );
        }

        /// <summary>A number of the given digits, different each call.</summary>
        protected static string Digits( int count )
        {
            var value = BitConverter.ToUInt64( Guid.NewGuid().ToByteArray(), 0 );
            return ( 1 + value % 9 ).ToString() + ( value / 9 ).ToString( "D20" ).Substring( 21 - count );
        }

        /// <summary>Registers a patient as the registration screen does and returns its id.</summary>
        protected string RegisterPatient()
        {
            return SendOk( new RegisterPatient
            {
                MessageId = "register",
                LastName = Unique( "PI" ),
                FirstName = "ALPHA",
                SocialSecurityNumber = Digits( 9 ),
                GenderId = "F",
                DateOfBirth = new DateTime( 1950, 5, 6 ),
                HealthRecordNumber = Digits( 6 ),
                EligibilityStatusId = "D",
                BeneficiaryId = "1",
                DivisionId = Host.Division.ToString()
            } );
        }

        /// <summary>The notification codes the record checks of the region report for the patient.</summary>
        protected string[] RecordChecks( string patientId, string region )
        {
            return Get( "PatientRecordNotification/" + patientId + "/" + region ).Select( x => (string) x["NotificationId"] ).OrderBy( x => x ).ToArray();
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
