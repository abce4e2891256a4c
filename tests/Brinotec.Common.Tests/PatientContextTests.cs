/*
 * Exercises the patient-context endpoints of a running host through HostClient: whether a patient
 * is flagged, the patient's flags, which patients changed since a given time, recording the user's
 * current patient, and clearing the server cache. Every test except RemotePatientContext signs on
 * through SignOn as the all-roles user. Every request passes div=500. The cache test seeds its own
 * insurer row and removes it afterwards, whether the test passes or fails.
 */
using System;
using System.Linq;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Common.Tests
{
    /// <summary>
    /// What the patient workspace asks about the patient in context, and the server's cache.
    /// Patient 1 (PATIENT,TEST) carries an active BEHAVIORAL flag and was last
    /// updated 2024-01-02 03:04:05; ADT's patient 101 has no flag.
    /// </summary>
    public class PatientContextTests
    {
        [Fact]
        public void PatientFlags_tell_whether_the_patient_is_flagged()
        {
            // The using disposes the client when the block ends; SignOn hands it over already
            // logged in.
            using ( var host = SignOn() )
            {
                Assert.True( (bool) host.Get( "PatientFlags/1?div=500" )["HasFlags"] );
                Assert.False( (bool) host.Get( "PatientFlags/101?div=500" )["HasFlags"] );
            }
        }

        [Fact]
        public void PatientRecordFlags_list_the_flags_of_the_patient()
        {
            using ( var host = SignOn() )
            {
                // Single fails the test unless exactly one flag comes back, so a second flag
                // seeded for patient 1 would break it.
                var flag = host.Get( "PatientRecordFlags/1?div=500" ).Single();
                Assert.Equal( "BEHAVIORAL", (string) flag["LocalFlagName"] );
                Assert.True( (bool) flag["Active"] );
            }
        }

        [Fact]
        public void CheckPatientUpdate_lists_the_patients_changed_since_the_given_time()
        {
            using ( var host = SignOn() )
            {
                // The patient ids are comma-joined in the path, followed by a 14-digit time stamp.
                // With a start before patient 1's update, only patient 1 comes back and the
                // unflagged, unchanged 101 is left out.
                Assert.Equal( new[] { "1" }, host.Get( "PatientUpdate/CheckPatientUpdate/1,101/20240101000000?div=500" ).Select( x => (string) x["ID"] ) );
                // A time later than every update yields an empty list rather than an error.
                Assert.Empty( host.Get( "PatientUpdate/CheckPatientUpdate/1/20990101000000?div=500" ) );
            }
        }

        [Fact]
        public void RemotePatientContext_records_the_users_patient()
        {
            // A random six-digit id, so a row left behind by another run cannot satisfy the final
            // check.
            var patientId = new Random().Next( 100000, 999999 ).ToString();
            using ( var host = new HostClient() )
            {
                // Signs on as the registration clerk, whose user id SignOnTests asserts to be 4,
                // which is why the check reads user_ien '4'.
                host.Login( "REGIS1234", "REGISTER#1" );

                host.Post<object>( "RemotePatientContext?div=500", patientId );
            }

            // Read straight from the database after the client is disposed, so the row must
            // already have been written when the post returned.
            Assert.Equal( patientId, Database.Scalar( "select patient_ien from bmw.remote_patient_context where user_ien = '4'" ) );
        }

        [Fact]
        public void ClearCache_makes_the_next_read_see_the_database()
        {
            // Seeds a row of its own and takes back its generated ien, so the test does not depend
            // on existing insurers.
            var ien = Database.Scalar( "insert into bmw.insurer (name) values ('CACHED INSURER') returning ien" );
            try
            {
                using ( var host = SignOn() )
                {
                    var path = "Insurer/" + ien + "?div=500";
                    Assert.Equal( "CACHED INSURER", (string) host.Get( path )["Name"] );
                    // Renames the row behind the host's back; the next read still returns the old
                    // name, which shows the answer came from the cache.
                    Database.Scalar( "update bmw.insurer set name = 'RENAMED INSURER' where ien = @p0", ien );
                    Assert.Equal( "CACHED INSURER", (string) host.Get( path )["Name"] );

                    host.Post<object>( "ClearCache?div=500", "" );

                    // After ClearCache the same path returns the new name, so the cached entry was
                    // dropped and the database read again.
                    Assert.Equal( "RENAMED INSURER", (string) host.Get( path )["Name"] );
                }
            }
            finally
            {
                // Deleted in finally so a failed assertion does not leave the seeded insurer
                // behind.
                Database.Scalar( "delete from bmw.insurer where ien = @p0", ien );
            }
        }

        /// <summary>
        /// Creates a client and logs in as the user with every role; the caller owns the returned
        /// client and must dispose it.
        /// </summary>
        private static HostClient SignOn()
        {
            var host = new HostClient();
            host.Login( "BRINO1234", "BRINOTEC#1" );
            return host;
        }
    }
}
