/*
 * Checks the host's own endpoints on a running host: the keep-alive probe, the facility list
 * against the repository's Facilities.xml, the logging endpoint as seen in the host's log file,
 * and the diagnostic web pages. None of these tests sign on. The logging tests read the log
 * through HostClient.ReadLog after the client has been disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Host.Tests
{
    /// <summary>
    /// The host's own jobs, through the host started by brinotec.sh.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void KeepAlive_answers_true()
        {
            using ( var host = new HostClient() )
            {
                // KeepAlive answers a bare JSON boolean, converted with ToObject.
                Assert.True( host.Get( "KeepAlive" ).ToObject<bool>() );
            }
        }

        [Fact]
        public void ConfiguredFacility_lists_the_servers_of_Facilities_xml()
        {
            // Builds the expected list from the config file itself, each Server as its Id and
            // ShortName joined by a space, in file order.
            var servers = XElement.Load( Path.Combine( HostClient.RepositoryRoot, "Brinotec.Host", "Config", "Facilities.xml" ) )
                .Elements( "Server" ).Select( x => x.Attribute( "Id" ).Value + " " + x.Element( "ShortName" ).Value );

            using ( var host = new HostClient() )
            {
                var facilities = host.Get( "ConfiguredFacility" ).Select( x => (string) x["Id"] + " " + (string) x["Name"] );
                // Assert.Equal compares the two sequences in order, so the host must list the
                // servers in the order of the file.
                Assert.Equal( servers, facilities );
            }
        }

        [Fact]
        public void Logging_writes_the_client_message_to_the_log()
        {
            // A GUID in the message makes the log line unique to this run.
            var message = "client message " + Guid.NewGuid();
            using ( var host = new HostClient() )
            {
                Assert.True( host.Post<bool>( "Logging", new { Message = message, LoggerName = "ClientShell", Level = "Warn" } ) );
            }

            // The log line holds the level, the logger name and the message in that order,
            // separated by pipes.
            Assert.Contains( "|Warn|ClientShell|" + message, HostClient.ReadLog() );
        }

        [Fact]
        public void Logging_writes_the_client_exception_and_session_context()
        {
            var message = "client failure " + Guid.NewGuid();
            using ( var host = new HostClient() )
            {
                host.Post<bool>( "Logging", new { Message = message, LoggerName = "ClientShell", Level = "Error", Exception = "NullReferenceException in PatientView", Context = "session 42" } );
            }

            // Single fails if the message is missing from the log or was written twice.
            var line = HostClient.ReadLog().Split( '\n' ).Single( x => x.Contains( message ) );
            Assert.Contains( "NullReferenceException in PatientView", line );
            Assert.Contains( "session 42", line );
        }

        [Theory]
        [InlineData( "web/SetupChecks", "Date Time Concurrency Check" )]
        [InlineData( "web/Help", "ConfiguredFacility" )]
        [InlineData( "web/MessageHelp/MessageHelp", "QuickRegisterPatient" )]
        [InlineData( "web/ReleaseNotes/Index", "<h1>Release notes</h1>" )]
        public void Diagnostic_page_renders( string path, string expected )
        {
            using ( var host = new HostClient() )
            {
                // Each path is fetched as plain text and must contain the marker given with it.
                Assert.Contains( expected, host.GetText( path ) );
            }
        }
    }
}
