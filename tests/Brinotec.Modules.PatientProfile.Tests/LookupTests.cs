/*
 * Tests read-only look-ups through the shared Get helper, which returns JSON tokens indexed by
 * field name. The last test also checks the sensitive-record endpoints on a patient it registers
 * itself. The other tests depend only on seeded reference rows.
 */
using System.Linq;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// The module's look-ups and the sensitive record check.
    /// </summary>
    public class LookupTests : PatientProfileTest
    {
        [Fact]
        public void Communities_tribes_and_languages_are_found_by_name_or_code()
        {
            Assert.Equal( new[] { "BIRDTOWN" }, Get( "Community/Search/BIR" ).Select( x => (string) x["Name"] ) );
            // "370" is a code prefix shared by three communities, so search matches codes by
            // prefix. The results are sorted because the expected list is alphabetical and the
            // service's order is not relied on.
            Assert.Equal( new[] { "BIG COVE", "BIRDTOWN", "WOLFETOWN" }, Get( "Community/Search/370" ).Select( x => (string) x["Name"] ).OrderBy( x => x ) );
            // A full code gives one match, whose DisplayName is the code, two spaces, then the
            // name.
            Assert.Equal( "3702102  BIRDTOWN", (string) Get( "Community/Search/3702102" ).Single()["DisplayName"] );

            Assert.Equal( "NAVAJO NATION", (string) Get( "Tribe/Search/022" ).Single()["Name"] );
            Assert.Equal( "TSALAGI  CHEROKEE NATION", (string) Get( "Tribe/Search/TSALAGI" ).Single()["DisplayName"] );
            // A term with no match returns an empty sequence, not an error.
            Assert.Empty( Get( "Tribe/Search/OLD" ) );

            Assert.Equal( "SPANISH", (string) Get( "Language/Search/SPAN" ).Single()["Name"] );
            Assert.Equal( "NAVAJO", (string) Get( "Language/Search/NAV" ).Single()["Name"] );
        }

        [Fact]
        public void Choice_lists_leave_out_unknown_declined_and_other()
        {
            foreach ( var list in new[] { "GenderIdentity", "SexualOrientation" } )
            {
                var codes = Get( list ).Select( x => (string) x["Code"] ).ToList();
                Assert.NotEmpty( codes );
                // NotEmpty above stops this intersection check from passing on an empty list.
                Assert.Empty( codes.Intersect( new[] { "UNK", "ASKU", "OTH" } ) );
            }

            Assert.Contains( "NURSING HOME", Get( "PatientResidence" ).Select( x => (string) x["Name"] ) );
            var national = Get( "NationalFlags" ).Single( x => (string) x["Name"] == "BEHAVIORAL" );
            Assert.True( (bool) national["Status"] );
        }

        [Fact]
        public void A_patient_record_that_is_not_sensitive_is_open_and_its_access_tracked()
        {
            var id = RegisterPatient();

            Assert.Equal( "0", (string) Get( "CheckSensitivePatient/" + id )["ResultIdentifier"] );
            // TrackSensitivePatient answers with a bare value rather than an object, hence
            // ToObject.
            Assert.Equal( "1", Get( "TrackSensitivePatient/" + id ).ToObject<string>() );
        }
    }
}
