/*
 * Checks benefit coordinator cases, their applications and submissions, and prior authorizations
 * with their contacts and added days, as stored and then listed through filtered queries. Cases
 * and Applications build the list URLs, escaping the $filter expression with Uri.EscapeDataString.
 * Each test registers its own patient, so a filter on that patient's id returns only that test's
 * rows, which is why single-row reads are enough. Child records name their parent in two ways:
 * some messages take the parent id as it is read back, and others take it with "||" replaced by
 * "-". The tests keep each message's own form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// Benefit coordinator cases with their applications, and prior authorizations with their contacts and added
    /// days, as the case and authorization screens send them and list them ($filter as QueryProvider writes it).
    /// </summary>
    public class CaseTests : InsuranceTest
    {
        private JToken Cases( string patientId )
        {
            // The filter compares the PatientId field with the quoted id, and the patient id is
            // also passed in a separate patient parameter.
            return Get( "BenefitCoordinatorCase?$filter=" + Uri.EscapeDataString( "PatientId eq '" + patientId + "'" ) + "&patient=" + patientId );
        }

        [Fact]
        public void A_case_is_opened_with_an_application_changed_and_given_more_applications()
        {
            var id = RegisterPatient();
            // The case and its first application are created by a single message, with the
            // application nested in Applications.
            SendOk( new AddBenefitCoordinatorCase
            {
                MessageId = "case", PatientId = id, AssignedToId = "1", AssignedById = "1", CaseTypeId = "M", StatusId = "O", CaseWorker = "CLERK,BRINOTEC",
                CaseNumber = "C-" + Digits( 5 ), DateAssigned = new DateTime( 2024, 4, 1 ),
                Applications = new List<AddCaseApplication> { new AddCaseApplication { PersonReceivingApplicationId = "1", SubmittedById = "1", ApplicationTypeId = "1", ApplicationSubmittedViaId = "M", DateApplicationObtained = new DateTime( 2024, 4, 2 ), DateApplicationSubmitted = new DateTime( 2024, 4, 3 ), ReasonForSubmission = "FIRST" } }
            } );
            var opened = Cases( id ).Single();
            var caseId = (string) opened["ID"];
            // Status "O" reads back as "OPEN". A new application's overall status starts as
            // "PENDING" without any status being sent.
            Assert.Equal( "OPEN", (string) opened["Status"]["Name"] );
            var application = opened["CaseApplications"].Single();
            Assert.Equal( "MEDICAID", (string) application["ApplicationType"]["Name"] );
            Assert.Equal( "PENDING", (string) application["OverallStatusOfApplication"]["Name"] );

            // Closing the case and adding a second application are sent in one call. The closing
            // change carries the case id both as ID and as CaseId.
            SendOk(
                new ChangeBenefitCoordinatorCase { MessageId = "close", ID = caseId, CaseId = caseId, StatusId = "C", CompletedById = "1", DateCompleted = new DateTime( 2024, 6, 1 ), CaseWorker = "CLERK,BRINOTEC", CaseNumber = (string) opened["CaseNumber"], CaseReason = "DONE" },
                new AddCaseApplication { MessageId = "more", PatientId = id, PersonReceivingApplicationId = "1", ApplicationTypeId = "2", DateApplicationObtained = new DateTime( 2024, 5, 1 ), BenefitCoordinatorCase = int.Parse( caseId.Substring( caseId.LastIndexOf( '|' ) + 1 ) ) } );

            var closed = Cases( id ).Single();
            Assert.Equal( "CLOSED", (string) closed["Status"]["Name"] );
            Assert.Equal( "DONE", (string) closed["CaseReason"] );
            // The application names are sorted before comparing, because the list order is not
            // relied on.
            Assert.Equal( new[] { "MEDICAID", "SOCIAL SECURITY DISABILITY" }, closed["CaseApplications"].Select( x => (string) x["ApplicationType"]["Name"] ).OrderBy( x => x ) );
        }

        [Fact]
        public void An_application_is_submitted_and_its_status_changed()
        {
            var id = RegisterPatient();
            // This application is added without a case.
            SendOk( new AddCaseApplication { MessageId = "a", PatientId = id, PersonReceivingApplicationId = "1", ApplicationTypeId = "1", DateApplicationObtained = new DateTime( 2024, 7, 1 ) } );
            var applicationId = (string) Applications( id ).Single()["ID"];

            // Submission and status messages name the application through ParentId, using its id
            // exactly as the list returns it.
            SendOk( new SubmitCaseApplication { MessageId = "s", PatientId = id, ParentId = applicationId, SubmittedById = "1", ApplicationSubmittedViaId = "F", DateApplicationSubmitted = new DateTime( 2024, 7, 2 ), ReasonForSubmission = "SENT" } );
            // Status "D" marks the overall status, and also the latest submission's status
            // history, as "DENIED".
            SendOk( new ChangeApplicationStatus { MessageId = "d", PatientId = id, ParentId = applicationId, StatusId = "D", StatusDate = new DateTime( 2024, 8, 1 ) } );

            var application = Applications( id ).Single();
            Assert.Equal( "DENIED", (string) application["OverallStatusOfApplication"]["Name"] );
            var submission = application["DateApplicationSubmitted"].Single();
            Assert.Equal( "FAX", (string) submission["ApplicationSubmittedVia"]["Name"] );
            Assert.Equal( "DENIED", (string) submission["StatusDate"].Single()["Status"]["Name"] );

            // a resubmission records the status on the last submission and starts a new one
            SendOk( new ChangeApplicationStatus { MessageId = "r", PatientId = id, ParentId = applicationId, StatusId = "R", StatusDate = new DateTime( 2024, 9, 1 ), SubmittedById = "1", ApplicationSubmittedViaId = "M", DateApplicationSubmitted = new DateTime( 2024, 9, 2 ), ReasonForSubmission = "AGAIN" } );
            application = Applications( id ).Single();
            Assert.Equal( "RESUBMITTED", (string) application["OverallStatusOfApplication"]["Name"] );
            // The resubmission adds a second submission entry beside the first, so two reasons
            // come back.
            Assert.Equal( new[] { "AGAIN", "SENT" }, application["DateApplicationSubmitted"].Select( x => (string) x["ReasonForSubmission"] ).OrderBy( x => x ) );
            var sent = application["DateApplicationSubmitted"].Single( x => (string) x["ReasonForSubmission"] == "SENT" );
            // The first submission keeps its denial and also gets the "RESUBMITTED" status, while
            // the new submission is a separate entry.
            Assert.Equal( new[] { "DENIED", "RESUBMITTED" }, sent["StatusDate"].Select( x => (string) x["Status"]["Name"] ).OrderBy( x => x ) );
        }

        private JToken Applications( string patientId )
        {
            // Unlike Cases, this filter walks the Patient/ID path and sends no separate patient
            // parameter.
            return Get( "PatientApplications?$filter=" + Uri.EscapeDataString( "Patient/ID eq '" + patientId + "'" ) );
        }

        [Fact]
        public void A_prior_authorization_is_added_with_contacts_and_days_and_its_status_changed()
        {
            var id = RegisterPatient();
            // The authorization is created with one contact and one additional-days entry nested
            // in the same message.
            SendOk( new AddPriorAuthorization
            {
                MessageId = "pa", PatientId = id, EncounterDate = new DateTime( 2024, 2, 1 ), AuthorizationTypeId = "IP", AuthorizationStatusId = "P",
                InsuranceCompanyId = BlueShield, AuthorizationDate = new DateTime( 2024, 1, 25 ), AuthorizationNumber = "PA-" + Digits( 5 ), NumberOfAuthorizations = 3,
                EncounterNotes = "ADMIT FOR SURGERY",
                Contacts = new List<AddAuthorizationContact> { new AddAuthorizationContact { ContactDate = new DateTime( 2024, 1, 25 ), ContactPerson = "REVIEWER,ANN", ContactNotes = "CALLED" } },
                Visits = new List<AddAdditionalDaysAuthorized> { new AddAdditionalDaysAuthorized { DateAuthObtained = new DateTime( 2024, 2, 3 ), ReferenceNumber = "ADD-1", ContactPerson = "REVIEWER,ANN", NumberOfAuthorizations = 2 } }
            } );
            var authorization = Get( "PriorAuthorization?$filter=" + Uri.EscapeDataString( "PatientId eq '" + id + "'" ) + "&patient=" + id ).Single();
            var authorizationId = (string) authorization["ID"];
            Assert.Equal( "ADMIT FOR SURGERY", (string) authorization["EncounterNotes"] );
            // AuthorizedDays reads back the NumberOfAuthorizations that was sent, 3.
            Assert.Equal( 3, (int) authorization["AuthorizedDays"] );

            // Contacts and added days take ParentId with "||" replaced by "-" (an id such as
            // "7||2" becomes "7-2"), while the status change takes the id unchanged.
            SendOk(
                new AddAuthorizationContact { MessageId = "c", PatientId = id, ParentId = authorizationId.Replace( "||", "-" ), ContactDate = new DateTime( 2024, 2, 2 ), ContactPerson = "REVIEWER,BOB", ContactPhone = "800-555-0102", ContactNotes = "FOLLOW UP" },
                new AddAdditionalDaysAuthorized { MessageId = "d", PatientId = id, ParentId = authorizationId.Replace( "||", "-" ), DateAuthObtained = new DateTime( 2024, 2, 5 ), ReferenceNumber = "ADD-2", NumberOfAuthorizations = 4, AdditionalDaysNotes = "EXTENDED" },
                new ChangePriorAuthorizationStatus { MessageId = "s", PriorAuthorizationId = authorizationId, AuthorizationStatusId = "A", AuthorizationDate = new DateTime( 2024, 1, 26 ), NumberOfAuthorizations = 3, EncounterNotes = "APPROVED BY PHONE" } );

            // After the changes, the authorization is read directly by its id instead of through
            // the filtered list.
            authorization = Get( "PriorAuthorization/" + authorizationId );
            Assert.Equal( "APPROVED", (string) authorization["AuthorizationStatus"]["Name"] );
            Assert.Equal( "APPROVED BY PHONE", (string) authorization["EncounterNotes"] );
            Assert.Equal( new[] { "CALLED", "FOLLOW UP" }, authorization["AuthorizationContacts"].Select( x => (string) x["ContactNotes"] ).OrderBy( x => x ) );
            // Each entry's NumberOfAuthorizations is read back as NumberOfDaysAuthorized: 2 from
            // the nested entry and 4 from the added one.
            Assert.Equal( new[] { 2, 4 }, authorization["AdditionalDaysAuthorized"].Select( x => (int) x["NumberOfDaysAuthorized"] ).OrderBy( x => x ) );
            Assert.Equal( "EXTENDED", (string) authorization["AdditionalDaysAuthorized"].Single( x => (string) x["ReferenceNumber"] == "ADD-2" )["AdditionalDaysNotes"] );
        }
    }
}
