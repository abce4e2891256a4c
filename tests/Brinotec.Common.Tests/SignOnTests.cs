/*
 * Drives the host's sign-on endpoints through HostClient and checks what each returns: the user
 * record on login, the refusal codes, the verify-code change, sign-off, the per-user module
 * catalog and the electronic-signature check. Each test opens its own HostClient, so sign-ons are
 * not shared between tests or, in the catalog test, between the two clients of one test. The
 * verify-code change is tried on a user the test inserts itself through Database.Scalar, so the
 * seeded users keep their codes for tests running at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Brinotec.Common.Models;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Common.Tests
{
    /// <summary>
    /// Sign-on, the verify code, sign-off, the module catalog and the electronic signature, as the
    /// login screen and the shell use them. The seeded users: CLERK,BRINOTEC (BRINO1234 / BRINOTEC#1,
    /// every role) and CLERK,REGISTRATION (REGIS1234 / REGISTER#1, RegistrationClerk only).
    /// </summary>
    public class SignOnTests
    {
        [Fact]
        public void Login_with_good_codes_returns_the_user_with_divisions_and_roles()
        {
            using ( var host = new HostClient() )
            {
                var user = host.Login( "BRINO1234", "BRINOTEC#1" );

                // A good sign-on fills the whole user record: id "1", division 500 as both the
                // default and the only accessible division, and roles from the full set, which the
                // catalog tests below depend on.
                Assert.Equal( "1", user.Id );
                Assert.Equal( "CLERK,BRINOTEC", user.Name );
                Assert.Equal( 500, user.DefaultDivision.ID );
                Assert.Equal( new long[] { 500 }, user.AccessibleDivisions.Select( x => x.ID ) );
                Assert.Contains( "AdtClerk", user.Roles );
                Assert.Contains( "SchedulingSupervisor", user.Roles );
                Assert.Equal( 900, user.LockTime );
            }

            // The sign-on cookie is sent by the client's HTTP stack and kept from script.
            using ( var http = new HttpClient( new HttpClientHandler { UseCookies = false } ) )
            {
                // The login is posted by hand instead of through HostClient so the raw response
                // headers can be read; cookies are switched off on the handler so the Set-Cookie
                // header stays in the response instead of going into a cookie container.
                var body = new StringContent( "{\"FacilityId\":\"500\",\"AccessCode\":\"BRINO1234\",\"VerifyCode\":\"BRINOTEC#1\"}", Encoding.UTF8, "application/json" );
                var answer = http.PostAsync( HostClient.BaseAddress + "Login", body ).Result;
                // Single() also requires that exactly one Set-Cookie header was sent.
                Assert.Contains( "HttpOnly", answer.Headers.GetValues( "Set-Cookie" ).Single() );
            }
        }

        [Fact]
        public void Login_with_a_wrong_verify_code_is_refused()
        {
            using ( var host = new HostClient() )
            {
                var user = host.Login( "BRINO1234", "NOTMYCODE#1" );

                // A refusal is not an error: the host still answers with a user, whose id "0"
                // marks the failure and whose name and roles are left empty.
                Assert.Equal( "0", user.Id );
                Assert.Null( user.Name );
                Assert.Empty( user.Roles );
            }
        }

        [Fact]
        public void Credentials_change_an_expired_verify_code_and_the_new_one_signs_on()
        {
            // A fresh access code, "EXP" plus eight upper-case hex digits, gives each run its own
            // user, so the seeded users' verify codes are left alone.
            var accessCode = "EXP" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ).ToUpperInvariant();
            // Both codes are stored through the database's core_codehash function, in the form the
            // host compares against; the change date is set 91 days back, just past the 90-day
            // limit. The returned ien becomes the user's id.
            var ien = Database.Scalar( "insert into bmw.new_person (name, access_code, verify_code, date_verify_code_last_changed) " +
                                       "values ('ZZEXPIRED,' || @p0, bmw_bsf_sp.core_codehash(@p0), bmw_bsf_sp.core_codehash('EXPIRED#1'), current_date - 91) returning ien", accessCode );
            // Links the new user to division 500 as its default; the row id is the ien's text
            // followed by '||1'.
            Database.Scalar( "insert into bmw.division_200c200_02 (rowid, ien, new_person, division, default1) values (@p0::text || '||1', 1, @p0, 500, '1')", ien );

            using ( var host = new HostClient() )
            {
                // -1: the verify code is older than 90 days; the login screen opens the change dialog.
                Assert.Equal( "-1", host.Login( accessCode, "EXPIRED#1" ).Id );

                var answer = host.Post<string>( "Credentials", new ModifyCredentials { FacilityId = HostClient.Facility, AccessCode = accessCode, OldVerifyCode = "EXPIRED#1", NewVerifyCode = "RENEWED#22" } );

                // A successful change answers "1"; afterwards the old code is refused with id "0"
                // and the new one signs on as the inserted user, compared through ToString because
                // Scalar returns an object.
                Assert.Equal( "1", answer );
                Assert.Equal( "0", host.Login( accessCode, "EXPIRED#1" ).Id );
                Assert.Equal( ien.ToString(), host.Login( accessCode, "RENEWED#22" ).Id );
            }
        }

        [Fact]
        public void Credentials_refuse_a_wrong_old_verify_code()
        {
            using ( var host = new HostClient() )
            {
                var answer = host.Post<string>( "Credentials", new ModifyCredentials { FacilityId = HostClient.Facility, AccessCode = "REGIS1234", OldVerifyCode = "NOTMYCODE#1", NewVerifyCode = "REGISTER#2" } );

                // A refused change answers "0^" followed by the reason; the clerk still signs on
                // with the unchanged code as user "4", which the catalog test relies on.
                Assert.StartsWith( "0^", answer );
                Assert.Equal( "4", host.Login( "REGIS1234", "REGISTER#1" ).Id );
            }
        }

        [Fact]
        public void Logout_ends_the_sign_on()
        {
            using ( var host = new HostClient() )
            {
                host.Login( "BRINO1234", "BRINOTEC#1" );
                Assert.Contains( "AdtModule", Modules( host ) );

                // Logout takes the signed-in user's name as its body and answers true.
                Assert.True( host.Post<bool>( "Logout", "CLERK,BRINOTEC" ) );

                // Signed off, the requests are no longer taken as the user's: the catalog holds only
                // the modules every user gets, whatever roles the client still sends.
                var modules = Modules( host );
                Assert.Contains( "PatientWorkspaceModule", modules );
                Assert.DoesNotContain( "AdtModule", modules );
            }
        }

        [Fact]
        public void ModuleCatalog_is_that_of_each_signed_in_user()
        {
            using ( var supervisor = new HostClient() )
            using ( var clerk = new HostClient() )
            {
                // Two clients are signed on as different users at the same time, so each catalog
                // has to follow its own client's sign-on and not the latest one.
                supervisor.Login( "BRINO1234", "BRINOTEC#1" );
                clerk.Login( "REGIS1234", "REGISTER#1" );

                var supervisorModules = Modules( supervisor );
                Assert.Contains( "AdtModule", supervisorModules );
                Assert.Contains( "SchedulingModule", supervisorModules );

                var clerkModules = Modules( clerk );
                Assert.Contains( "PatientWorkspaceModule", clerkModules );
                Assert.DoesNotContain( "AdtModule", clerkModules );
                Assert.DoesNotContain( "SchedulingModule", clerkModules );
            }
        }

        [Fact]
        public void VerifyESignature_accepts_the_users_own_code_only()
        {
            using ( var host = new HostClient() )
            {
                host.Login( "BRINO1234", "BRINOTEC#1" );

                // The electronic signature code is separate from the verify code: the user's own
                // e-signature is accepted, and the verify code given in its place is refused.
                Assert.True( host.Post<bool>( "VerifyESignature?div=" + host.Division, new VerifyESignature { ESignatures = "ESIG1234" } ) );
                Assert.False( host.Post<bool>( "VerifyESignature?div=" + host.Division, new VerifyESignature { ESignatures = "BRINOTEC#1" } ) );
            }
        }

        /// <summary>The module names of the catalog the shell loads after sign-on (Prism's catalog XAML).</summary>
        private static List<string> Modules( HostClient host )
        {
            // Each child element of the catalog's root is one module; its ModuleName attribute is
            // read, and an element without that attribute gives a null entry.
            var catalog = XElement.Parse( host.GetText( "ModuleCatalog?div=" + host.Division, "text/xml" ) );
            return catalog.Elements().Select( x => (string) x.Attribute( "ModuleName" ) ).ToList();
        }
    }
}
