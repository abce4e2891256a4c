/*
 * Tests the add and change commands for employers, eligibility modifiers and local flags, the
 * assignment of a flag to a patient, and default registration parameters for a site. Each test
 * sends messages with Send when it expects a refusal and SendOk otherwise. It then reads the
 * stored values back through Get, so both acceptance and persistence are checked. Names come from
 * UniqueName before each add.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientProfile.Messages;
using Xunit;

namespace Brinotec.Modules.PatientProfile.Tests
{
    /// <summary>
    /// Employers, eligibility modifiers, record flags and their assignments, and a site's registration parameters.
    /// </summary>
    public class MasterDataTests : PatientProfileTest
    {
        [Fact]
        public void Employers_are_added_and_changed_and_a_name_in_use_is_refused()
        {
            var name = UniqueName();
            var added = Send( new AddEmployer { MessageId = "a", Name = name, Phone = "555-0600", Abbreviation = "PM", StreetAddress = "1 MILL RD", City = "FLAGSTAFF", StateId = "4", Zip = "86001" } );
            Assert.Equal( ResponseType.Success, added.ResponseType );

            // The address differs but the name is the same, so the name alone decides uniqueness.
            // The refusal comes back as a ContainsErrors response carrying a code, not as an
            // exception.
            var duplicate = Send( new AddEmployer { MessageId = "d", Name = name, StreetAddress = "2 MILL RD", City = "FLAGSTAFF", StateId = "4", Zip = "86001" } );
            Assert.Equal( ResponseType.ContainsErrors, duplicate.ResponseType );
            Assert.Equal( "EmployerAlreadyExist", duplicate.ResponseCode );

            SendOk( new ChangeEmployer { MessageId = "c", EmployerId = added.EntityId, Name = name + " INC", Phone = "555-0601", Abbreviation = "PMI", StreetAddress = "2 MILL RD", City = "FLAGSTAFF", StateId = "4", Zip = "86002" } );
            // The old name is still the leading part of the new one, so searching by it finds the
            // renamed employer.
            var employer = Get( "Employer/Search/" + name ).Single();
            Assert.Equal( name + " INC", (string) employer["Name"] );
            Assert.Equal( "86002", (string) employer["Zip"] );

            // Renaming onto a name another employer already holds is refused with the same code as
            // a duplicate add, so ChangeEmployer applies the same rule.
            var renamed = Send( new ChangeEmployer { MessageId = "r", EmployerId = added.EntityId, Name = "ACME CONSTRUCTION", StreetAddress = "2 MILL RD", City = "FLAGSTAFF", StateId = "4", Zip = "86002" } );
            Assert.Equal( "EmployerAlreadyExist", renamed.ResponseCode );
        }

        [Fact]
        public void Eligibility_modifiers_are_added_and_changed()
        {
            var description = UniqueName();
            // EntityId is a string, and the same string comes back as the modifier's ID in search
            // results.
            var id = Send( new AddEligibilityModifier { MessageId = "a", ModifierDescription = description, Type = "L" } ).EntityId;
            Assert.Equal( id, (string) Get( "EligibilityModifier/Search/" + description ).Single()["ID"] );

            SendOk( new ChangeEligibilityModifier { MessageId = "c", EligibilityModifierId = id, ModifierDescription = description + " II", Type = "S" } );
            var modifier = Get( "EligibilityModifier/" + id );
            Assert.Equal( description + " II", (string) modifier["Name"] );
            // The read model reports the sent Type in its Code field.
            Assert.Equal( "S", (string) modifier["Code"] );
        }

        [Fact]
        public void Local_flags_are_added_changed_and_assigned_to_a_patient()
        {
            var name = UniqueName();
            // EntityId comes back as a string and is parsed, because ChangeLocalFlag and
            // AddPrfAssignment take the flag id as a long.
            var flagId = long.Parse( Send( new AddLocalFlag { MessageId = "a", Name = name, Status = true, TypeId = "2", ReviewFrequencyDays = 30, NotificationDays = 5, Description = "USE BED ALARM" } ).EntityId );
            Assert.Equal( "USE BED ALARM", (string) Get( "LocalFlags/Search/" + name ).Single()["Description"] );

            // The change sends no Name or TypeId, and the checks below cover only the fields it
            // does send.
            SendOk( new ChangeLocalFlag { MessageId = "c", LocalFlagId = flagId, Status = true, ReviewFrequencyDays = 60, NotificationDays = 10, Description = "BED ALARM AT NIGHT", ReasonForEdit = "REVIEWED" } );
            var flag = Get( "LocalFlag/" + flagId );
            Assert.Equal( 60, (int) flag["ReviewFrequencyDays"] );
            Assert.Equal( "BED ALARM AT NIGHT", (string) flag["Description"] );

            var patient = RegisterPatient();
            // A new patient starts with HasFlags false, which gives the baseline for the
            // assignment below.
            Assert.False( (bool) Get( "PatientBanner/" + patient )["HasFlags"] );
            // Owner and originating site are both the host's division, and the review date is a
            // fixed future date.
            var assignment = Send( new AddPrfAssignment { MessageId = "assign", PatientId = patient, LocalFlagId = flagId, OwnerSiteId = Host.Division, OriginatingSiteId = Host.Division, Status = true, ReviewDate = new DateTime( 2030, 1, 1 ), AssignmentNarrative = "FELL TWICE", HistoryComments = "NEW", ApproverId = "1" } ).EntityId;

            var assigned = Get( "PatientPrfAssignments/" + patient ).Single();
            Assert.Equal( name, (string) assigned["FlagName"] );
            // A first assignment is recorded with the action NEW ASSIGNMENT.
            Assert.Equal( "NEW ASSIGNMENT", (string) assigned["Action"]["Name"] );
            Assert.True( (bool) Get( "PatientBanner/" + patient )["HasFlags"] );

            // Setting Status false makes the change an INACTIVATE action. The banner's HasFlags
            // then drops back to false, so an inactive assignment no longer counts.
            SendOk( new ChangePrfAssignment { MessageId = "change", PatientId = patient, PrfAssignmentId = long.Parse( assignment ), Status = false, ReviewDate = new DateTime( 2030, 2, 1 ), AssignmentNarrative = "NO MORE FALLS", HistoryComments = "INACTIVATED" } );
            var changed = Get( "PatientPrfAssignment/" + assignment );
            Assert.False( (bool) changed["Status"] );
            Assert.Equal( "INACTIVATE", (string) changed["Action"]["Name"] );
            Assert.Equal( "INACTIVATED", (string) changed["HistoryComments"] );
            Assert.False( (bool) Get( "PatientBanner/" + patient )["HasFlags"] );
        }

        [Fact]
        public void A_site_without_registration_parameters_gets_the_defaults()
        {
            // Only location 501 gets parameters; 502 is left unset and serves as the site without
            // them.
            SendOk( new SetDefaultRegistrationParameters { MessageId = "p", LocationId = "501" } );

            var parameters = Get( "RegistrationParameters/501" );
            Assert.Equal( "501", (string) parameters["ID"] );
            Assert.True( (bool) parameters["DisplayHomless"] );
            // A site with no parameters still answers, but with a null ID rather than a not-found
            // error.
            Assert.Null( Get( "RegistrationParameters/502" )["ID"].ToObject<object>() );
        }
    }
}
