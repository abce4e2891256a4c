using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brinotec.Testing
{
    /// <summary>
    /// A client of the started host, sending what the Silverlight client sends: the forms cookie of
    /// its sign-in and, once signed in, the Server-ID, User-ID, Roles and Session-ID headers.
    /// </summary>
    public class HostClient : IDisposable
    {
        /// <summary>The facility (Facilities.xml server) the seeded user signs on to.</summary>
        public const string Facility = "500";

        private static readonly JsonSerializerSettings messageSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private readonly HttpClient client;

        public HostClient()
        {
            client = new HttpClient( new HttpClientHandler { UseCookies = true, CookieContainer = new CookieContainer() } )
            {
                BaseAddress = new Uri( BaseAddress ),
                Timeout = TimeSpan.FromMinutes( 5 )
            };
            client.DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
        }

        /// <summary>The host's address: BRINOTEC_URL, as brinotec.sh sets it.</summary>
        public static string BaseAddress
        {
            get { return Environment.GetEnvironmentVariable( "BRINOTEC_URL" ) ?? "http://127.0.0.1:55480/"; }
        }

        /// <summary>The host's log file: BRINOTEC_LOG, else .run/brinotec.log of the repository.</summary>
        public static string LogFile
        {
            get { return Environment.GetEnvironmentVariable( "BRINOTEC_LOG" ) ?? Path.Combine( RepositoryRoot, ".run", "brinotec.log" ); }
        }

        /// <summary>The folder holding Brinotec.sln, above the test's bin folder.</summary>
        public static string RepositoryRoot
        {
            get
            {
                var folder = new FileInfo( new Uri( typeof( HostClient ).Assembly.CodeBase ).LocalPath ).Directory;
                while ( !File.Exists( Path.Combine( folder.FullName, "Brinotec.sln" ) ) )
                {
                    folder = folder.Parent;
                }
                return folder.FullName;
            }
        }

        /// <summary>The signed-in user, null before Login.</summary>
        public User User { get; private set; }

        /// <summary>The division sent as ?div= with commands: the user's default division.</summary>
        public long Division
        {
            get { return User.DefaultDivision.ID; }
        }

        /// <summary>
        /// Posts /Login with the credentials (as the login screen does) and keeps the forms cookie and
        /// the headers of the signed-in user. Returns the user the host answered, whose Id is "0" or
        /// less when the host refused the codes.
        /// </summary>
        public User Login( string accessCode, string verifyCode, string facilityId = Facility )
        {
            var user = Post<User>( "Login", new Credentials { FacilityId = facilityId, AccessCode = accessCode, VerifyCode = verifyCode } );
            if ( Convert.ToInt64( user.Id ) > 0 )
            {
                User = user;
                client.DefaultRequestHeaders.Add( "Server-ID", facilityId );
                client.DefaultRequestHeaders.Add( "User-ID", user.Id );
                client.DefaultRequestHeaders.Add( "Roles", user.Roles );
                client.DefaultRequestHeaders.Add( "Session-ID", Guid.NewGuid().ToString() );
            }
            return user;
        }

        /// <summary>GET of a path relative to the host (query included), answered as JSON.</summary>
        public JToken Get( string path )
        {
            return JToken.Parse( Read( client.GetAsync( path ).Result ) );
        }

        /// <summary>GET of a path relative to the host, answered as text (the MVC pages, xml).</summary>
        public string GetText( string path )
        {
            return Read( client.GetAsync( path ).Result );
        }

        /// <summary>GET asking for the media type instead of JSON, as the client asks for the module catalog (text/xml).</summary>
        public string GetText( string path, string mediaType )
        {
            var request = new HttpRequestMessage( HttpMethod.Get, path );
            request.Headers.Accept.Add( new MediaTypeWithQualityHeaderValue( mediaType ) );
            return Read( client.SendAsync( request ).Result );
        }

        /// <summary>POST of the body as JSON, the answer read as T.</summary>
        public T Post<T>( string path, object body )
        {
            var content = new StringContent( JsonConvert.SerializeObject( body ), Encoding.UTF8, "application/json" );
            return JsonConvert.DeserializeObject<T>( Read( client.PostAsync( path, content ).Result ) );
        }

        /// <summary>
        /// Sends the messages to /CommandService?div= as the client's MessageService does (an
        /// IMessage array, each element tagged with its $type) and returns the responses.
        /// </summary>
        public List<MessageResponse> Send( params IMessage[] messages )
        {
            var content = new StringContent( JsonConvert.SerializeObject( messages, messageSettings ), Encoding.UTF8, "application/json" );
            return JsonConvert.DeserializeObject<List<MessageResponse>>( Read( client.PostAsync( "CommandService?div=" + Division, content ).Result ) );
        }

        /// <summary>The host's log as it is now (the host keeps writing to it).</summary>
        public static string ReadLog()
        {
            using ( var stream = new FileStream( LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete ) )
            using ( var reader = new StreamReader( stream ) )
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }

        /// <summary>The body of a successful answer; any other status fails with the body in the message.</summary>
        private static string Read( HttpResponseMessage response )
        {
            var body = response.Content.ReadAsStringAsync().Result;
            if ( !response.IsSuccessStatusCode )
            {
                throw new HttpRequestException( string.Format( "{0} {1}: {2}", (int) response.StatusCode, response.RequestMessage.RequestUri, body ) );
            }
            return body;
        }
    }
}
