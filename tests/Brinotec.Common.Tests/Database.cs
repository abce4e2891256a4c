using System.IO;
using System.Xml.Linq;
using Brinotec.Testing;
using Npgsql;

namespace Brinotec.Common.Tests
{
    /// <summary>
    /// The host's database (the first server of Facilities.xml), for what the routines write and no
    /// endpoint shows, and for rows a test seeds for itself.
    /// </summary>
    internal static class Database
    {
        /// <summary>Runs the statement with @p0, @p1 ... bound to the values and returns its first value.</summary>
        public static object Scalar( string sql, params object[] values )
        {
            var server = XElement.Load( Path.Combine( HostClient.RepositoryRoot, "Brinotec.Host", "Config", "Facilities.xml" ) ).Element( "Server" );
            var connectionString = string.Format( "Host={0};Port={1};Database={2};Username={3};Password={4}",
                (string) server.Element( "ServerName" ), (string) server.Element( "Port" ), (string) server.Element( "Namespace" ),
                (string) server.Element( "UserName" ), (string) server.Element( "Password" ) );

            using ( var connection = new NpgsqlConnection( connectionString ) )
            using ( var command = new NpgsqlCommand( sql, connection ) )
            {
                connection.Open();
                for ( var i = 0; i < values.Length; i++ )
                {
                    command.Parameters.AddWithValue( "p" + i, values[i] );
                }
                return command.ExecuteScalar();
            }
        }
    }
}
