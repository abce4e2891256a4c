/*
 * Tests aliases, legal name changes and the preferred name on a freshly registered patient.
 * Commands go through SendOk, sometimes several in one call. Each effect is read back from the
 * profile, legal-name and banner endpoints.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// Aliases, legal names and the preferred name.
    /// </summary>
    public class NameTests : PatientProfileTest
    {
        [Fact]
        public void Aliases_are_added_renamed_and_removed()
        {
            var id = RegisterPatient();

            // Two aliases are added in one batch, so the later rename and removal each act on a
            // different one.
            SendOk(
                new AddAlias { MessageId = "a1", PatientId = id, Alias = "SMITH,JO" },
                new AddAlias { MessageId = "a2", PatientId = id, Alias = "SMYTH,J" } );
            // ChangeAlias finds the alias by its old text, so OldAlias must match an existing
            // alias.
            SendOk( new ChangeAlias { MessageId = "c", PatientId = id, OldAlias = "SMYTH,J", Alias = "SMYTHE,JO" } );
            SendOk( new RemoveAlias { MessageId = "r", PatientId = id, Alias = "SMITH,JO" } );

            // Only the renamed alias remains: SMITH,JO was removed, and SMYTH,J became SMYTHE,JO.
            Assert.Equal( new[] { "SMYTHE,JO" }, Get( "PatientProfile/" + id )["Alias"].Select( x => (string) x ) );
        }

        [Fact]
        public void Legal_names_are_added_as_alias_changed_and_deleted()
        {
            var id = RegisterPatient();

            // AddAsAlias also puts the new name in the alias list, formatted as LAST,FIRST MI.
            // ProofProvidedId is a number here but a string in the change message.
            SendOk( new AddPatientLegalName { MessageId = "add", PatientId = id, FirstName = "ANN", LastName = "NEWNAME", Mi = "B", DocumentNumber = "D1", ProofProvidedId = 3, DateChanged = new DateTime( 2024, 2, 1 ), AddAsAlias = true } );
            var profile = Get( "PatientProfile/" + id );
            var legalName = profile["LegalNames"].Single();
            Assert.Equal( "NEWNAME,ANN B", (string) legalName["PatientsNameChangedTo"] );
            Assert.Equal( "MARRIAGE CERTIFICATE", (string) legalName["ProofProvided"]["Name"] );
            Assert.Equal( new[] { "NEWNAME,ANN B" }, profile["Alias"].Select( x => (string) x ) );

            var legalNameId = (string) legalName["ID"];
            // The change sends no Mi, and the stored name then reads NEWNAME,ANNE, so the middle
            // initial is replaced, not kept.
            SendOk( new ChangePatientLegalName { MessageId = "change", PatientId = id, LegalNameId = legalNameId, FirstName = "ANNE", LastName = "NEWNAME", DocumentNumber = "D2", ProofProvidedId = "1", DateChanged = new DateTime( 2024, 3, 1 ) } );
            var changed = Get( "PatientLegalName/" + legalNameId );
            Assert.Equal( "NEWNAME,ANNE", (string) changed["PatientsNameChangedTo"] );
            Assert.Equal( "D2", (string) changed["DocumentNumber"] );

            // Deleting the legal name empties LegalNames; whether the alias it created stays is
            // not checked.
            SendOk( new DeletePatientLegalName { MessageId = "delete", PatientId = id, LegalNameId = legalNameId } );
            Assert.Empty( Get( "PatientProfile/" + id )["LegalNames"] );
        }

        [Fact]
        public void The_preferred_name_shows_in_the_banner_and_an_empty_one_removes_it()
        {
            var id = RegisterPatient();

            SendOk( new ChangePreferredName { MessageId = "change", PatientId = id, PreferredNameText = "ALLY" } );
            Assert.Equal( "ALLY", (string) Get( "PatientBanner/" + id )["PreferredName"] );
            Assert.Equal( "ALLY", (string) Get( "PatientProfile/" + id )["PreferredName"] );

            // Removal sends a single blank as the text, and the test accepts null, empty or
            // whitespace afterwards.
            SendOk( new RemovePreferredName { MessageId = "remove", PatientId = id, PreferredNameText = " " } );
            Assert.True( string.IsNullOrWhiteSpace( (string) Get( "PatientProfile/" + id )["PreferredName"] ) );
        }
    }
}
