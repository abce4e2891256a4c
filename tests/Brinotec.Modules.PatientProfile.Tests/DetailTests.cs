/*
 * Sends detail messages for a newly registered patient and reads them back through the profile,
 * demographics, banner and per-record queries. Records that get their own IDs (other tribes, legal
 * documents, advance directives) are first looked up by a known field. The lookup returns the
 * record ID, which the change or removal messages then target. Several tests also check text
 * handling, such as line endings in notes and in the location of home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// The details of the profile and demographics screens: tribe, veteran, restricted health information, death,
    /// privacy notice, notes, internet access, personal health record, languages, migrant and homeless status,
    /// legal documents and advance directives.
    /// </summary>
    public class DetailTests : PatientProfileTest
    {
        [Fact]
        public void Tribe_of_membership_and_other_tribes()
        {
            var id = RegisterPatient();

            SendOk(
                new ChangePatientTribe { MessageId = "t", PatientId = id, TribeOfMembershipId = "3", IndianBloodQuantum = "1/2", TribeQuantum = "1/4", TribalEnrollmentNo = "EN77" },
                new AddOtherTribe { MessageId = "o1", PatientId = id, TribeId = "4", TribeQuantum = "1/8" },
                new AddOtherTribe { MessageId = "o2", PatientId = id, TribeId = "2", TribeQuantum = "1/16" } );
            // The other-tribe record has its own ID, distinct from the tribe ID. It is found by
            // tribe ID "2" and passed to RemoveOtherTribe as TribeId.
            var cherokee = Get( "PatientProfile/" + id )["OtherTribes"].Single( x => (string) x["OtherTribe"]["ID"] == "2" );
            SendOk( new RemoveOtherTribe { MessageId = "r", PatientId = id, TribeId = (string) cherokee["ID"] } );

            var profile = Get( "PatientProfile/" + id );
            Assert.Equal( "NAVAJO NATION", (string) profile["TribeOfMembership"]["Name"] );
            Assert.Equal( "1/4", (string) profile["TribeQuantum"] );
            Assert.Equal( "EN77", (string) profile["TribalEnrollmentNo"] );
            // Only the other tribe with ID "4" remains.
            Assert.Equal( "EASTERN BAND OF CHEROKEE", (string) profile["OtherTribes"].Single()["OtherTribe"]["Name"] );
        }

        [Fact]
        public void Veteran_restricted_health_information_and_death_show_in_profile_and_banner()
        {
            var id = RegisterPatient();

            SendOk(
                new ChangePatientVeteranInformation { MessageId = "v", PatientId = id, IsVeteran = true, ClaimNumber = "C123", ServiceConnected = true, VietnamServiceIndicatedId = "Y", ServiceBranchId = "2", ServiceEntryDate = new DateTime( 1990, 1, 1 ), ValidVaCard = true },
                new ChangeRestrictedHealthInformation { MessageId = "r", PatientId = id, StatusId = "A", EnteredById = "1", Rhi = "HIV", ApprovedDate = new DateTime( 2024, 3, 1 ), ApprovingOfficial = "DR NO" },
                new ChangePatientDeathInfo { MessageId = "d", PatientId = id, DateOfDeath = new DateTime( 2024, 4, 1 ), DeathCertificateNo = "DC1", PreliminaryDateOfDeath = new DateTime( 2024, 4, 1 ), StateOfDeathId = "4", UnderlyingCauseOfDeathId = "1" } );

            var profile = Get( "PatientProfile/" + id );
            Assert.Equal( "NAVY", (string) profile["Veteran"]["ServiceBranch"]["Name"] );
            Assert.True( (bool) profile["Veteran"]["ServiceConnected"] );
            Assert.Equal( "APPROVED", (string) profile["RHI"]["Status"]["Name"] );
            Assert.Equal( "DR NO", (string) profile["RHI"]["ApprovingOfficial"] );
            // EnteredById "1" is expected to come back as this clerk's name.
            Assert.Equal( "CLERK,BRINOTEC", (string) profile["RHI"]["ApprovalEnteredupdatedBy"]["Name"] );
            Assert.Equal( "DC1", (string) profile["DeathCertificateNo"] );
            Assert.Equal( "I10", (string) profile["UnderlyingCauseOfDeath"]["Code"] );

            var banner = Get( "PatientBanner/" + id );
            // The banner reflects all three changes: veteran, RHI and the date of death.
            Assert.True( (bool) banner["IsVeteran"] );
            Assert.True( (bool) banner["Rhi"] );
            Assert.Equal( new DateTime( 2024, 4, 1 ), (DateTime) banner["DateOfDeath"] );
        }

        [Fact]
        public void Privacy_notice_and_notes_are_recorded()
        {
            var id = RegisterPatient();

            // Reason is kept although the notice was received. AcknowledgementSigned is never
            // sent, so it reads back false.
            SendOk(
                new ChangeNoticeOfPrivacyPractices { MessageId = "n", PatientId = id, ReceivedByPatient = true, ReceivedDate = new DateTime( 2024, 5, 1 ), Reason = "REFUSED TO SIGN", PrivacyAct = new DateTime( 2024, 5, 2 ) },
                new ChangePatientNotes { MessageId = "notes", PatientId = id, Notes = "LINE ONE\rLINE TWO" } );

            var notice = Get( "PatientProfile/" + id )["NoticeOfPrivacyPractices"];
            Assert.True( (bool) notice["ReceivedByPatient"] );
            Assert.False( (bool) notice["AcknowledgementSigned"] );
            Assert.Equal( "REFUSED TO SIGN", (string) notice["Reason"] );
            Assert.Equal( new DateTime( 2024, 5, 2 ), (DateTime) notice["PrivacyAct"] );
            Assert.True( (bool) Get( "PatientDemographics/" + id )["HasNotes"] );
            // Lines are stored joined by carriage returns; trailing ones are trimmed before
            // comparing.
            Assert.Equal( "LINE ONE\rLINE TWO", ( (string) Get( "PatientsNotes/" + id )["Notes"] ).TrimEnd( '\r' ) );
        }

        [Fact]
        public void Notes_of_more_than_fifty_lines_keep_their_lines()
        {
            var id = RegisterPatient();
            // Sixty lines, more than fifty, to check that none are lost.
            var lines = Enumerable.Range( 1, 60 ).Select( x => "LINE " + x ).ToArray();

            SendOk( new ChangePatientNotes { MessageId = "notes", PatientId = id, Notes = string.Join( "\r\n", lines ) } );

            // The CR LF line ends sent come back as single carriage returns.
            Assert.Equal( string.Join( "\r", lines ), ( (string) Get( "PatientsNotes/" + id )["Notes"] ).TrimEnd( '\r' ) );
        }

        [Fact]
        public void Internet_access_and_personal_health_record_history()
        {
            var id = RegisterPatient();

            SendOk(
                new ChangeInternetAccessQuestion { MessageId = "i", PatientId = id, EmailAddress = "pat@example.org", InternetAccessQuestionCanYouAccessTheInternet = true, InternetAccessQuestionInternetAccessMethod = new List<string> { "H", "L" }, PreferredReminderMethodId = "E", SendGenericInformation = true },
                new ChangePhrAccessAndReminderInfo { MessageId = "p", PatientId = id, PhrAccess = true, PhrAccessDate = new DateTime( 2024, 1, 5 ), PhrHandoutDate = new DateTime( 2024, 1, 6 ) } );

            var demographics = Get( "PatientDemographics/" + id );
            Assert.Equal( "pat@example.org", (string) demographics["Address"]["EmailAddress"] );
            Assert.Equal( new[] { "H", "L" }, demographics["InternetAccessQuestion"]["InternetAccessMethod"].Select( x => (string) x ) );
            // The question date is expected to be today's date, although the message sends none.
            Assert.Equal( DateTime.Today, (DateTime) demographics["InternetAccessQuestion"]["InternetAccessQuestionDate"] );
            Assert.Equal( "EMAIL", (string) demographics["PreferredReminderMethod"]["Name"] );
            // SendGenericInformation true reads back as the text "Yes".
            Assert.Equal( "Yes", (string) demographics["GenericReminders"] );
            Assert.Equal( new DateTime( 2024, 1, 5 ), (DateTime) demographics["PhrAccessHistory"].Single()["PhrAccessDate"] );
            Assert.Equal( new DateTime( 2024, 1, 6 ), (DateTime) demographics["PhrHandoutHistory"].Single()["PhrHandoutDate"] );
            Assert.True( (bool) demographics["PhrHandoutHistory"].Single()["Handout"] );

            // Removal matches on the two dates and empties both histories.
            SendOk( new RemovePhrAccessAndHandout { MessageId = "r", PatientId = id, PhrAccessDate = new DateTime( 2024, 1, 5 ), PhrHandoutDate = new DateTime( 2024, 1, 6 ) } );
            demographics = Get( "PatientDemographics/" + id );
            Assert.Empty( demographics["PhrAccessHistory"] );
            Assert.Empty( demographics["PhrHandoutHistory"] );
        }

        [Fact]
        public void A_handout_is_recorded_beside_an_access_date_already_in_the_history()
        {
            var id = RegisterPatient();
            SendOk( new ChangePhrAccessAndReminderInfo { MessageId = "a", PatientId = id, PhrAccess = true, PhrAccessDate = new DateTime( 2024, 1, 5 ) } );

            // Repeating an access date already in the history still records the handout, as a
            // single history entry.
            SendOk( new ChangePhrAccessAndReminderInfo { MessageId = "h", PatientId = id, PhrAccess = true, PhrAccessDate = new DateTime( 2024, 1, 5 ), PhrHandoutDate = new DateTime( 2024, 1, 6 ) } );

            Assert.Equal( new DateTime( 2024, 1, 6 ), (DateTime) Get( "PatientDemographics/" + id )["PhrHandoutHistory"].Single()["PhrHandoutDate"] );
        }

        [Fact]
        public void Languages_migrant_work_and_homelessness()
        {
            var id = RegisterPatient();

            SendOk(
                new ChangePatientLanguage { MessageId = "l", PatientId = id, PrimaryLanguageId = "145", PreferredLanguageId = "146", EnglishProficiencyId = "W", InterpreterRequiredId = "Y", OtherLanguageList = new List<string> { "144", "147" } },
                new ChangeMigrantWorkerHomelessStatus { MessageId = "m", PatientId = id, MigrantWorkerStatusId = "Y", MigrantWorkerTypeId = "S", MigrantWorkerQuestionDate = new DateTime( 2024, 2, 1 ), HomelessStatusId = "Y", HomelessTypeId = "1", HomelessStatusQuestionDate = new DateTime( 2024, 2, 2 ) } );

            var demographics = Get( "PatientDemographics/" + id );
            Assert.Equal( "SPANISH", (string) demographics["PrimaryLanguage"]["Name"] );
            Assert.Equal( "CHEROKEE", (string) demographics["PreferredLanguage"]["Name"] );
            Assert.Equal( "WELL", (string) demographics["EnglishProficiency"]["Name"] );
            // Sorted, because only which other languages are kept is asserted.
            Assert.Equal( new[] { "ENGLISH", "NAVAJO" }, demographics["OtherLanguageSpoken"].Select( x => (string) x["Name"] ).OrderBy( x => x ) );

            var status = Get( "MigrantHomelessStatus/" + id );
            Assert.Equal( "SEASONAL", (string) status["MigrantWorker"].Single()["MigrantWorkerType"]["Name"] );
            Assert.Equal( "HOMELESS SHELTER", (string) status["Homeless"].Single()["HomelessType"]["Name"] );
        }

        [Fact]
        public void Legal_documents_are_added_changed_and_deleted()
        {
            var id = RegisterPatient();

            SendOk( new AddPatientLegalDocument { MessageId = "a", PatientId = id, LegalDocumentId = "6", Document = "CASE 42", EffectiveDate = new DateTime( 2024, 1, 1 ), EndDate = new DateTime( 2025, 1, 1 ) } );
            // The document's own ID comes from the profile and is used both to fetch the document
            // and to change or delete it.
            var documentId = (string) Get( "PatientProfile/" + id )["LegalDocuments"].Single()["ID"];
            Assert.Equal( "COURT ORDER", (string) Get( "PatientLegalDocs/" + documentId )["LegalDocument"]["Name"] );

            // This change sends no EndDate, and switches the document type from "6" to "3".
            SendOk( new ChangePatientLegalDocument { MessageId = "c", PatientId = id, PatientLegalDocumentId = documentId, LegalDocumentId = "3", Document = "CASE 43", EffectiveDate = new DateTime( 2024, 1, 1 ) } );
            var document = Get( "PatientLegalDocs/" + documentId );
            Assert.Equal( "MARRIAGE CERTIFICATE", (string) document["LegalDocument"]["Name"] );
            Assert.Equal( "CASE 43", (string) document["Document"] );

            SendOk( new DeletePatientLegalDocument { MessageId = "d", PatientId = id, PatientLegalDocumentId = documentId } );
            Assert.Empty( Get( "PatientProfile/" + id )["LegalDocuments"] );
        }

        [Fact]
        public void Advance_directives_are_added_changed_and_removed()
        {
            var id = RegisterPatient();

            SendOk(
                new AddAdvanceDirective { MessageId = "a1", PatientId = id, DateOfEntry = new DateTime( 2024, 1, 10 ), Directive = true, Reason = "LIVING WILL ON FILE", TypeId = "4" },
                new AddAdvanceDirective { MessageId = "a2", PatientId = id, DateOfEntry = new DateTime( 2024, 1, 11 ), Directive = false, Reason = "POA", TypeId = "5" } );
            // Directives are told apart by type ID, since their own IDs come back only from this
            // query.
            var directives = Get( "PatientProfile/" + id )["AdvanceDirectives"];
            var livingWill = (string) directives.Single( x => (string) x["Type"]["ID"] == "4" )["ID"];
            var attorney = (string) directives.Single( x => (string) x["Type"]["ID"] == "5" )["ID"];

            SendOk( new ChangeAdvanceDirective { MessageId = "c", PatientId = id, AdvanceDirectiveId = attorney, DateOfEntry = new DateTime( 2024, 1, 12 ), Directive = true, Reason = "POA SIGNED", TypeId = "5" } );
            SendOk( new RemoveAdvanceDirective { MessageId = "r", PatientId = id, AdvanceDirectiveId = livingWill } );

            var directive = Get( "AdvanceDirective/" + attorney );
            Assert.True( (bool) directive["Directive"] );
            Assert.Equal( "POA SIGNED", (string) directive["Reason"] );
            // Only the changed directive remains after the other is removed.
            Assert.Equal( new[] { attorney }, Get( "PatientProfile/" + id )["AdvanceDirectives"].Select( x => (string) x["ID"] ) );
        }
    }
}
