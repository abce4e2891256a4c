/*
 * Exercises the insurance maintenance messages end to end. Each test sends one or more messages
 * through SendOk, SendFails or Send, takes the id the reply hands back, and reads the stored
 * record through Get routes to check it. Several tests put a valid message and a refused one in
 * the same batch, then show that the valid one left no trace, so a batch is all-or-nothing. Names
 * are built with Unique, and searches by those names are expected to match exactly one record.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// The insurance files the maintenance screens keep: insurers, employer group insurance with its visit types, and
    /// patient application types.
    /// </summary>
    public class MaintenanceTests : InsuranceTest
    {
        /// <summary>
        /// Builds a complete add-insurer message around the given name. LongName is the name plus "
        /// INC", which the first test reads back, and InsurerTypeId "1" reads back as PRIVATE
        /// INSURANCE. Passing a name already held, as the refusal test does, makes the server
        /// answer InsurerAlreadyExist.
        /// </summary>
        private static AddInsurance NewInsurer( string name )
        {
            return new AddInsurance
            {
                MessageId = "insurer", Name = name, LongName = name + " INC", Phone = "602-555-0199", InsurerTypeId = "1", StatusId = "A", ScreenDisplayId = "Y",
                RxBillingStatusId = "E", Street = "9 PAYER WAY", City = "PHOENIX", StateId = "4", Zip = "85001", PlanNameRequired = true, NetworkProvider = false
            };
        }

        [Fact]
        public void An_insurer_is_added_and_changed_keeping_its_name()
        {
            var name = Unique( "INSURER " );
            // SendOk returns the new record's id as a string. That id is used in the Get route and
            // compared with the ID the search returns.
            var insurerId = SendOk( NewInsurer( name ) );

            var insurer = Get( "Insurer/" + insurerId );
            Assert.Equal( name + " INC", (string) insurer["LongName"] );
            Assert.Equal( "PRIVATE INSURANCE", (string) insurer["TypeOfInsurer"]["Name"] );
            // The search is sent the lower-cased name and must still find exactly this insurer, so
            // name search ignores case.
            Assert.Equal( insurerId, (string) Get( "Insurer/Search/" + name.ToLower() ).Single()["ID"] );

            // The change sends the whole record again, including the billing address. The three
            // reads below check a naming field, a plain address field and a billing field.
            SendOk( new ChangeInsurance { MessageId = "change", InsuranceId = insurerId, Name = name, LongName = name + " LLC", InsurerTypeId = "1", StatusId = "A", Street = "10 PAYER WAY", City = "MESA", StateId = "4", Zip = "85201", BillingOffice = "CLAIMS", BillingStreet = "PO BOX 1", BillingCity = "MESA", BillingStateId = "4", BillingZip = "85202" } );
            insurer = Get( "Insurer/" + insurerId );
            Assert.Equal( name + " LLC", (string) insurer["LongName"] );
            Assert.Equal( "MESA", (string) insurer["City"] );
            Assert.Equal( "PO BOX 1", (string) insurer["BillingStreet"] );
        }

        [Fact]
        public void An_insurer_name_already_held_is_refused_and_the_batch_rolls_back()
        {
            var group = Unique( "GROUP " );
            // The group comes first in the batch and is valid on its own, while the insurer after
            // it reuses a name the seed already holds. The empty search afterwards shows that the
            // refusal undid the group too.
            SendFails( "InsurerAlreadyExist", new AddEmployerGroupInsurance { MessageId = "group", GroupName = group, GroupNumber = "G-1" }, NewInsurer( "BLUE SHIELD" ) );
            Assert.Empty( Get( "EmployerGroupInsurance/Search/" + group ) );

            var name = Unique( "INSURER " );
            var insurerId = SendOk( NewInsurer( name ) );
            // A rename onto a held name is refused the same way, and the stored name stays the one
            // given at creation.
            SendFails( "InsurerAlreadyExist", new ChangeInsurance { MessageId = "rename", InsuranceId = insurerId, Name = "BLUE SHIELD", InsurerTypeId = "1" } );
            Assert.Equal( name, (string) Get( "Insurer/" + insurerId )["Name"] );
        }

        [Fact]
        public void An_employer_group_is_added_renamed_and_given_visit_types()
        {
            var name = Unique( "GROUP " );
            var groupId = SendOk( new AddEmployerGroupInsurance { MessageId = "add", GroupName = name, GroupNumber = "G-" + Digits( 5 ) } );
            // The change and both visit-type adds go in one batch, each pointing at the group id
            // the first send returned. VisitTypeId 1 is the one read back as INPATIENT below.
            SendOk(
                new ChangeEmployerGroupInsurance { MessageId = "change", GroupInsuranceId = groupId, GroupName = name + " PLUS", GroupNumber = "G-777" },
                new AddEmployerGroupInsuranceVisitType { MessageId = "in", GroupInsuranceId = groupId, VisitTypeId = 1, VisitTypeGroupNumber = "G-777-IP" },
                new AddEmployerGroupInsuranceVisitType { MessageId = "out", GroupInsuranceId = groupId, VisitTypeId = 2, VisitTypeGroupNumber = "G-777-OP" } );

            var inpatient = (string) Get( "EmployerGroupInsurance/" + groupId )["VisitTypes"].Single( x => (string) x["VisitType"]["Name"] == "INPATIENT" )["ID"];
            // Changing the inpatient row keeps its visit type and replaces its number. Afterwards
            // the group holds G-778-IP and the untouched G-777-OP.
            SendOk( new ChangeEmployerGroupInsuranceVisitType { MessageId = "visit", GroupInsuranceId = groupId, GroupInsuranceVisitTypeId = inpatient, VisitTypeId = 1, VisitTypeGroupNumber = "G-778-IP" } );

            // The search finds the group by its lower-cased group number. Every run of this test
            // gives a new group the fixed number G-777, so the match is narrowed by ID before
            // reading.
            var group = Get( "EmployerGroupInsurance/Search/g-777" ).Single( x => (string) x["ID"] == groupId );
            Assert.Equal( name + " PLUS", (string) group["GroupName"] );
            // Sorting makes the order stable: G-777-OP sorts before G-778-IP because 7 comes
            // before 8 at the fifth character.
            Assert.Equal( new[] { "G-777-OP", "G-778-IP" }, group["VisitTypes"].Select( x => (string) x["GroupNumberVisitSpecific"] ).OrderBy( x => x ) );
        }

        [Fact]
        public void A_visit_type_without_its_group_is_refused_and_the_batch_rolls_back()
        {
            var name = Unique( "GROUP " );
            // Send, unlike SendOk, hands back the raw response so its code can be checked. The
            // visit type names no group, which the server refuses with BusinessRulesNotSatisfied,
            // and the group added before it in the same batch is gone.
            var response = Send( new AddEmployerGroupInsurance { MessageId = "add", GroupName = name, GroupNumber = "G-1" }, new AddEmployerGroupInsuranceVisitType { MessageId = "visit", VisitTypeId = 1, VisitTypeGroupNumber = "G-1-IP" } );

            Assert.Equal( "BusinessRulesNotSatisfied", response.ResponseCode );
            Assert.Empty( Get( "EmployerGroupInsurance/Search/" + name ) );
        }

        [Fact]
        public void An_application_type_is_added_and_renamed_in_its_list()
        {
            var name = Unique( "APPLICATION " );
            var typeId = SendOk( new AddPatientApplicationType { MessageId = "add", ApplicationType = name } );
            // The list of all application types is read back and the new entry is located by name.
            // This list keys its id as Id, not ID as the record routes do.
            Assert.Equal( typeId, (string) Get( "ReferenceData/PatientApplicationType/~all" ).Single( x => (string) x["Name"] == name )["Id"] );

            // Renaming keeps the id, so the same entry is found by id and read with the new name.
            SendOk( new ChangePatientApplicationType { MessageId = "change", PatientApplicationTypeId = typeId, ApplicationType = name + " B" } );
            Assert.Equal( name + " B", (string) Get( "ReferenceData/PatientApplicationType/~all" ).Single( x => (string) x["Id"] == typeId )["Name"] );
        }
    }
}
