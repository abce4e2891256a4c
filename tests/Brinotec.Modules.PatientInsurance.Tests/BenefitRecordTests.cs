/*
 * Checks through the InsuranceTest helpers how assignment-of-benefits and release-of-information
 * dates and Medicare secondary payer surveys are stored and read back. Each test registers a new
 * patient and sends one or more messages with SendOk. It then reads the patient's records with Get
 * and compares the returned JSON fields. SendOk returns the new record's id, which the
 * questionnaire test matches against the list.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// Assignment of benefits and release of information dates, and the Medicare secondary payer surveys.
    /// </summary>
    public class BenefitRecordTests : InsuranceTest
    {
        [Fact]
        public void Aob_and_roi_dates_are_added_and_the_newest_is_the_current_one()
        {
            var id = RegisterPatient();
            // The newer message carries only an AOB date, so release of information gets just the
            // older record's date.
            SendOk(
                new AddAobRoi { MessageId = "old", PatientId = id, AobDate = new DateTime( 2024, 1, 2 ), RoiDate = new DateTime( 2024, 1, 3 ) },
                new AddAobRoi { MessageId = "new", PatientId = id, AobDate = new DateTime( 2025, 1, 2 ) } );

            // The AOB list comes back newest first, whatever order the messages were sent in.
            Assert.Equal( new[] { new DateTime( 2025, 1, 2 ), new DateTime( 2024, 1, 2 ) }, Get( "AssignmentOfBenefits/" + id ).Select( x => (DateTime) x["AssignBenefitsObtainedDate"] ) );
            // A message without a RoiDate adds no release-of-information row, so exactly one
            // remains.
            Assert.Equal( new DateTime( 2024, 1, 3 ), (DateTime) Get( "ReleaseOfInformation/" + id ).Single()["ReleaseOfInformationDate"] );
            var benefits = Get( "PatientBenefits/" + id );
            // Each current date is the newest of its own kind: AOB comes from the newer message,
            // and ROI falls back to the older one.
            Assert.Equal( new DateTime( 2025, 1, 2 ), (DateTime) benefits["CurrentAobDate"] );
            Assert.Equal( new DateTime( 2024, 1, 3 ), (DateTime) benefits["CurrentRoiDate"] );
        }

        [Fact]
        public void Msp_surveys_are_added_changed_and_the_three_newest_shown()
        {
            var id = RegisterPatient();
            // CreateMspPatient is sent after the three dated surveys and adds a fourth survey
            // dated today.
            SendOk(
                new AddMspSurvey { MessageId = "1", PatientId = id, DateSurveyGiven = new DateTime( 2024, 1, 1 ), IsMspPatient = false, MedicareSecondaryReasonId = "N", WhoCompletedTheFormId = "1" },
                new AddMspSurvey { MessageId = "2", PatientId = id, DateSurveyGiven = new DateTime( 2024, 2, 1 ), IsMspPatient = false, MedicareSecondaryReasonId = "N" },
                new AddMspSurvey { MessageId = "3", PatientId = id, DateSurveyGiven = new DateTime( 2024, 3, 1 ), IsMspPatient = false, MedicareSecondaryReasonId = "N" },
                new CreateMspPatient { MessageId = "4", PatientId = id } );

            var surveys = Get( "MspSurvey/" + id );
            // Only the three newest surveys are listed, newest first. Today's survey pushes the
            // oldest one out of the list.
            Assert.Equal( new[] { DateTime.Today, new DateTime( 2024, 3, 1 ), new DateTime( 2024, 2, 1 ) }, surveys.Select( x => (DateTime) x["DateSurveyGiven"] ) );
            // Today's survey comes back with a named person as WhoCompletedTheForm, although
            // CreateMspPatient carries no such id.
            Assert.Equal( "CLERK,BRINOTEC", (string) surveys.First()["WhoCompletedTheForm"]["Name"] );

            // The survey id is taken from the list so that the change message can name the right
            // row.
            var march = (string) surveys.Single( x => (DateTime) x["DateSurveyGiven"] == new DateTime( 2024, 3, 1 ) )["ID"];
            // A change replaces the survey's answers. Here the reason "A" reads back as "WORKING
            // AGED" in the next lines.
            SendOk( new ChangeMspSurvey { MessageId = "c", PatientId = id, SurveyId = march, DateSurveyGiven = new DateTime( 2024, 3, 1 ), IsMspPatient = true, MedicareSecondaryReasonId = "A", SignatureDate = new DateTime( 2024, 3, 2 ) } );
            var changed = Get( "MspSurvey/" + id ).Single( x => (string) x["ID"] == march );
            Assert.True( (bool) changed["IsMspPatient"] );
            Assert.Equal( "WORKING AGED", (string) changed["MedicareSecondaryReason"]["Name"] );
        }

        [Fact]
        public void A_full_msp_questionnaire_keeps_its_pages()
        {
            var id = RegisterPatient();
            // One message carries every page's answers (P1 to P6), and SendOk returns the id of
            // the new survey.
            var surveyId = SendOk( new AddMspPatient
            {
                MessageId = "msp", PatientId = id, DateSurveyGiven = new DateTime( 2024, 6, 1 ), SignatureDate = new DateTime( 2024, 6, 1 ), IsMspPatient = true,
                MedicareSecondaryReasonId = "E", WhoCompletedTheFormId = "1", P1WasThisWorkRelated = true, P1DateOfInjuryIllness = new DateTime( 2024, 5, 1 ),
                P1NameOfWorkmansCompPlanId = BlueShield, P1NameOfPatientsEmployerId = "1", P1DateBlackLungBenefitsBegan = new DateTime( 2020, 1, 1 ),
                P2WasThisNonWorkRelated = false, P2NameOfTplInsurerId = BlueShield, P3EntitledToMedicareBasedOnId = "1", P4AreYouCurrentlyEmployed = true,
                P4PatientsEmployerId = "2", P4GhpId = BlueShield, P4RelationshipToPatientId = "1", P5EmployerId = "1", P6GhpId = Medicaid, P6DateOfTransplant = new DateTime( 2019, 1, 1 )
            } );

            // the questionnaire list takes no query options: every patient's questionnaires come
            var survey = Get( "MedicareSecondaryPayer" ).Single( x => (string) x["Patient"]["ID"] == id );
            // The lookup ids sent in the message come back as records with a Name, one per page
            // field checked below.
            Assert.Equal( surveyId, (string) survey["ID"] );
            Assert.Equal( "WORKERS COMPENSATION", (string) survey["MedicareSecondaryReason"]["Name"] );
            Assert.Equal( new DateTime( 2020, 1, 1 ), (DateTime) survey["P1DateBlackLungBenefitsBegan"] );
            Assert.Equal( "ACME CONSTRUCTION", (string) survey["P1NameOfPatientsEmployer"]["Name"] );
            Assert.Equal( "DESERT FOODS", (string) survey["P4PatientsEmployer"]["Name"] );
            Assert.Equal( "AGE", (string) survey["P3EntitledToMedicareBasedOn"]["Name"] );
            Assert.Equal( "AZ MEDICAID", (string) survey["P6Ghp"]["Name"] );
        }
    }
}
