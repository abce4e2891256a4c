/*
 * Drives the patient profile's pronoun, legal sex, gender identity and sexual orientation messages
 * end to end. Each test registers a fresh patient, sends one batch of messages, then reads the
 * stored result back as JSON through the PatientProfile resource, and through the per-record
 * resources for detail the profile checks don't cover. The tests rely on a batch being all or
 * nothing: a refused message must leave every earlier message in the same batch unapplied.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// Pronouns, legal sex, gender identity and sexual orientation, one at a time and together.
    /// </summary>
    public class SogiTests : PatientProfileTest
    {
        /// <summary>
        /// One date-entered value shared by every message, so records differ only in the codes each
        /// test varies.
        /// </summary>
        private static readonly DateTime Entered = new DateTime( 2024, 1, 1 );

        [Fact]
        public void Pronouns_legal_sex_gender_identity_and_sexual_orientation_are_recorded()
        {
            var id = RegisterPatient();

            // Four separate change messages go in one batch, each keyed by its own MessageId. The
            // server maps the codes sent to names, and the asserts below pin that mapping for
            // these codes.
            SendOk(
                new ChangePronouns { MessageId = "p", PatientId = id, PronounsText = "2" },
                new ChangeLegalSex { MessageId = "ls", PatientId = id, LegalSexText = "F", Source = "1", EffectiveDate = new DateTime( 2020, 1, 1 ), DateEntered = Entered },
                new ChangeGenderIdentity { MessageId = "gi", PatientId = id, GenderIdentityText = "6", Other = "TWO SPIRIT", DateEntered = Entered },
                new ChangeSexualOrientation { MessageId = "so", PatientId = id, SexualOrientationText = "3", DateEntered = Entered } );

            var profile = Get( "PatientProfile/" + id );
            Assert.Equal( "SHE/HER/HERS", (string) profile["DisplayPronouns"] );
            var legalSex = profile["LegalSexDetails"].Single();
            Assert.Equal( "FEMALE", (string) legalSex["Name"]["Name"] );
            Assert.Equal( "BIRTH CERTIFICATE", (string) legalSex["Source"]["Name"] );
            Assert.Equal( "BISEXUAL", (string) profile["SexualOrientations"].Single()["Name"]["Name"] );

            // The Code and Other text are checked on the gender identity record itself, fetched by
            // the ID the profile lists.
            var genderIdentity = Get( "PatientGenderIdentity/" + (string) profile["GenderIdentities"].Single()["ID"] );
            Assert.Equal( "OTH", (string) genderIdentity["Name"]["Code"] );
            Assert.Equal( "TWO SPIRIT", (string) genderIdentity["Other"] );
            // The effective date is kept apart from the date entered, and is read back from the
            // legal sex record by its ID.
            Assert.Equal( new DateTime( 2020, 1, 1 ), (DateTime) Get( "PatientLegalSex/" + (string) legalSex["ID"] )["EffectiveDate"] );
        }

        [Fact]
        public void SetSogi_records_all_four_parts()
        {
            var id = RegisterPatient();

            // SetSogi carries all four parts in one message. GenderIdentityId holds two choices
            // joined by a caret, and these become two gender identity records.
            SendOk( new SetSogi
            {
                MessageId = "sogi", PatientId = id, PronounsId = "3", LegalSexId = "X", LegalDocumentId = "1", EffectiveDateLS = Entered, DateEnteredLS = Entered,
                GenderIdentityId = "5^6", GIOther = "TWO SPIRIT", DateEnteredGI = Entered, SexualOrientationId = "1", DateEnteredSO = Entered
            } );

            var profile = Get( "PatientProfile/" + id );
            Assert.Equal( "THEY/THEM/THEIRS", (string) profile["DisplayPronouns"] );
            Assert.Equal( "X", (string) profile["LegalSexDetails"].Single()["Name"]["Id"] );
            // The two identities come back in no guaranteed order, so their names are sorted
            // before comparing.
            Assert.Equal( new[] { "NON-BINARY", "OTHER" }, profile["GenderIdentities"].Select( x => (string) x["Name"]["Name"] ).OrderBy( x => x ) );
            Assert.Equal( "STRAIGHT", (string) profile["SexualOrientations"].Single()["Name"]["Name"] );
        }

        [Fact]
        public void A_gender_identity_that_is_no_choice_is_refused_and_the_batch_rolled_back()
        {
            var id = RegisterPatient();

            // The pronoun change is valid on its own. It must still be undone, because the second
            // message pairs a valid choice with 99, which is not on the list.
            var response = Send(
                new ChangePronouns { MessageId = "p", PatientId = id, PronounsText = "2" },
                new ChangeGenderIdentity { MessageId = "gi", PatientId = id, GenderIdentityText = "5^99", DateEntered = Entered } );

            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            // The response code names the refused value, so the caller can tell which choice
            // failed.
            Assert.Contains( "99", response.ResponseCode );
            var profile = Get( "PatientProfile/" + id );
            Assert.Empty( profile["GenderIdentities"] );
            // Pronouns still being unset proves the whole batch rolled back, not just the refused
            // message.
            Assert.Null( (string) profile["DisplayPronouns"] );
        }

        [Fact]
        public void A_refused_legal_sex_or_sogi_part_fails_and_rolls_the_batch_back()
        {
            var id = RegisterPatient();

            // A legal sex of Q is refused, and the valid pronoun change sent before it is refused
            // with it.
            var response = Send(
                new ChangePronouns { MessageId = "p", PatientId = id, PronounsText = "2" },
                new ChangeLegalSex { MessageId = "ls", PatientId = id, LegalSexText = "Q", DateEntered = Entered } );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Contains( "Q", response.ResponseCode );

            // The same holds inside a single SetSogi: its pronouns part is dropped when its gender
            // identity part is refused.
            response = Send( new SetSogi { MessageId = "sogi", PatientId = id, PronounsId = "3", GenderIdentityId = "99", DateEnteredGI = Entered } );
            Assert.Equal( ResponseType.ContainsErrors, response.ResponseType );
            Assert.Contains( "99", response.ResponseCode );

            Assert.Null( (string) Get( "PatientProfile/" + id )["DisplayPronouns"] );
        }

        [Fact]
        public void Remove_messages_without_a_value_clear_each_part()
        {
            var id = RegisterPatient();
            // Every part is set first, so each remove below has something to clear.
            SendOk( new SetSogi { MessageId = "sogi", PatientId = id, PronounsId = "1", LegalSexId = "M", DateEnteredLS = Entered, GenderIdentityId = "1", DateEnteredGI = Entered, SexualOrientationId = "1", DateEnteredSO = Entered } );

            // Each remove message sends an empty value, which clears the whole part rather than
            // one named choice.
            SendOk(
                new RemovePronouns { MessageId = "p", PatientId = id, PronounsText = "" },
                new RemoveLegalSex { MessageId = "ls", PatientId = id, LegalSexText = "", DateEntered = Entered },
                new RemoveGenderIdentity { MessageId = "gi", PatientId = id, GenderIdentityText = "", DateEntered = Entered },
                new RemoveSexualOrientation { MessageId = "so", PatientId = id, SexualOrientationText = "", DateEntered = Entered } );

            var profile = Get( "PatientProfile/" + id );
            Assert.Null( (string) profile["DisplayPronouns"] );
            Assert.Empty( profile["LegalSexDetails"] );
            Assert.Empty( profile["GenderIdentities"] );
            Assert.Empty( profile["SexualOrientations"] );
        }
    }
}
