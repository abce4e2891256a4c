/*
 * Drives the Medicare and railroad messages through add, change and removal, and reads them back
 * through the record, patient-insurance list and banner routes. Each test registers a fresh
 * patient, so one test's coverage never mixes with another's. Eligibilities go in with the parent
 * on add, or later as their own messages naming the parent through ParentId. A batch can mix
 * parent changes with child changes and removals. The last two tests show that adding either
 * coverage while the other is active is refused and the whole batch undone, and that ending the
 * Medicare eligibility lifts the refusal.
 */
using System;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// Medicare and railroad retirement coverage as the Medicare and railroad edit views send it, and the rule that a
    /// patient holds only one of them at a time.
    /// </summary>
    public class MedicareRailroadTests : InsuranceTest
    {
        /// <summary>
        /// Builds an add-Medicare message with every field the edit view fills, carrying the given
        /// eligibilities as its list; with none passed, the list is empty. The MBI number equals
        /// the Medicare number, which lets the banner check read it back.
        /// </summary>
        private AddMedicareEligible NewMedicare( string patientId, params AddMedicareEligibility[] eligibilities )
        {
            return new AddMedicareEligible
            {
                MessageId = "medicare", PatientId = patientId, InsurerId = Medicare, SuffixId = "1", BeneficiaryId = "1",
                MedicareCardCopyOnFile = true, DateMedicareCcWasObtained = new DateTime( 2024, 3, 1 ), MedicareName = "DOE,JANE",
                MedicareNumber = "1EG4TE5MK73", MedicareDateOfBirth = new DateTime( 1950, 5, 6 ), MgrSigObtained = new DateTime( 2024, 3, 2 ),
                MedReleaseDate = new DateTime( 2024, 3, 3 ), MbiNumber = "1EG4TE5MK73", Eligibilities = eligibilities.ToList()
            };
        }

        /// <summary>
        /// Builds an add-railroad message without an MBI number. The railroad number is 700
        /// followed by six digits from Digits, nine characters in all. Called with no
        /// eligibilities, as the conflict test does, it sends an empty list.
        /// </summary>
        private AddRailroadEligible NewRailroad( string patientId, params AddRailroadEligibility[] eligibilities )
        {
            return new AddRailroadEligible
            {
                MessageId = "railroad", PatientId = patientId, InsurerId = Railroad, PrefixId = "2", BeneficiaryId = "1",
                RailroadCardCopyOnFile = false, RailroadName = "DOE,JANE", RailroadNumber = "700" + Digits( 6 ),
                RailroadDateOfBirth = new DateTime( 1950, 5, 6 ), Eligibilities = eligibilities.ToList()
            };
        }

        [Fact]
        public void Medicare_is_added_changed_and_its_eligibilities_kept()
        {
            var id = RegisterPatient();
            // The eligibility rides inside the add message, so it needs no ParentId.
            var medicareId = SendOk( NewMedicare( id, new AddMedicareEligibility { CoverageType = "A", StartDate = new DateTime( 2015, 1, 1 ), GenderId = "F" } ) );

            var medicare = Get( "MedicareEligible/" + medicareId );
            Assert.Equal( "1EG4TE5MK73", (string) medicare["MedicareNumber"] );
            Assert.Equal( "A", (string) medicare["Eligibilities"].Single()["CoverageType"] );
            Assert.Equal( new DateTime( 2024, 3, 2 ), (DateTime) medicare["MgrSigObtained"] );
            // The new Medicare record shows up as the patient's only insurance row, typed
            // MEDICARE.
            Assert.Equal( "MEDICARE", (string) Get( "PatientInsurance/" + id ).Single()["Type"] );
            Assert.Equal( "1EG4TE5MK73", (string) Get( "PatientBanner/" + id )["MbiNumber"] );

            // (the reply names no eligibility the client reads: it reads them back, as here)
            SendOk( new AddMedicareEligibility { MessageId = "b", ParentId = medicareId, CoverageType = "B", StartDate = new DateTime( 2016, 1, 1 ) } );
            // Both eligibility ids are fetched by coverage type before the batch below, which
            // names them by EligibilityId.
            var eligibilities = Get( "MedicareEligible/" + medicareId )["Eligibilities"];
            var partA = (string) eligibilities.Single( x => (string) x["CoverageType"] == "A" )["ID"];
            var partB = (string) eligibilities.Single( x => (string) x["CoverageType"] == "B" )["ID"];
            // One batch changes the parent, turns part B into coverage D with a plan and an end
            // date, and removes part A. Afterwards a single eligibility is left.
            SendOk(
                new ChangeMedicareEligible { MessageId = "c", PatientId = id, MedicareId = medicareId, InsurerId = Medicare, SuffixId = "1", MedicareName = "DOE,JANE A", MedicareNumber = "1EG4TE5MK74", MedReleaseDate = new DateTime( 2024, 4, 1 ), MbiNumber = "1EG4TE5MK74" },
                new ChangeMedicareEligibility { MessageId = "d", ParentId = medicareId, EligibilityId = partB, CoverageType = "D", PlanId = BlueShield, StartDate = new DateTime( 2017, 1, 1 ), EndDate = new DateTime( 2030, 1, 1 ) },
                new RemoveMedicareEligibility { MessageId = "r", ParentId = medicareId, EligibilityId = partA } );

            medicare = Get( "MedicareEligible/" + medicareId );
            Assert.Equal( "1EG4TE5MK74", (string) medicare["MedicareNumber"] );
            // The change message leaves out DateMedicareCcWasObtained and the stored value reads
            // back null, so a change overwrites the record rather than merging with what was
            // stored.
            Assert.Null( (DateTime?) medicare["DateMedicareCcWasObtained"] );
            // The banner follows the changed MBI number.
            Assert.Equal( "1EG4TE5MK74", (string) Get( "PatientBanner/" + id )["MbiNumber"] );
            var eligibility = medicare["Eligibilities"].Single();
            Assert.Equal( "D", (string) eligibility["CoverageType"] );
            Assert.Equal( "BLUE SHIELD", (string) eligibility["Plan"]["Name"] );
            Assert.Equal( new DateTime( 2030, 1, 1 ), (DateTime) eligibility["EndDate"] );
        }

        [Fact]
        public void Railroad_is_added_changed_and_its_eligibilities_kept()
        {
            var id = RegisterPatient();
            var railroad = NewRailroad( id, new AddRailroadEligibility { CoverageType = "A", StartDate = new DateTime( 2013, 9, 1 ) } );
            // The MBI number is set after building because NewRailroad leaves it out.
            railroad.MbiNumber = "0EG4TE5MK73";
            var railroadId = SendOk( railroad );
            // Although the add carried an MBI number, the banner shows an empty string. Only the
            // change further down brings the MBI number to the banner.
            Assert.Equal( "", (string) Get( "PatientBanner/" + id )["MbiNumber"] );
            var first = (string) Get( "RailroadEligible/" + railroadId )["Eligibilities"].Single()["ID"];

            SendOk( new AddRailroadEligibility { MessageId = "b", ParentId = railroadId, CoverageType = "B", StartDate = new DateTime( 2014, 1, 1 ) } );
            var second = (string) Get( "RailroadEligible/" + railroadId )["Eligibilities"].Single( x => (string) x["CoverageType"] == "B" )["ID"];
            // As with Medicare, one batch changes the parent, rewrites the second eligibility's
            // dates and removes the first eligibility.
            SendOk(
                new ChangeRailroadEligible { MessageId = "c", PatientId = id, RailroadId = railroadId, InsurerId = Railroad, PrefixId = "2", RailroadName = "DOE,JANE B", RailroadNumber = "700999999", MbiNumber = "2EG4TE5MK73" },
                new ChangeRailroadEligibility { MessageId = "d", ParentId = railroadId, EligibilityId = second, CoverageType = "B", StartDate = new DateTime( 2014, 2, 1 ), EndDate = new DateTime( 2031, 1, 1 ) },
                new RemoveRailroadEligibility { MessageId = "r", ParentId = railroadId, EligibilityId = first } );

            var record = Get( "RailroadEligible/" + railroadId );
            Assert.Equal( "700999999", (string) record["RailroadNumber"] );
            Assert.Equal( "2EG4TE5MK73", (string) Get( "PatientBanner/" + id )["MbiNumber"] );
            Assert.Equal( "DOE,JANE B", (string) record["RailroadName"] );
            var eligibility = record["Eligibilities"].Single();
            Assert.Equal( new DateTime( 2014, 2, 1 ), (DateTime) eligibility["StartDate"] );
            // The railroad coverage reads back in the insurance list under the type name RAIL
            // ROAD.
            Assert.Equal( "RAIL ROAD", (string) Get( "PatientInsurance/" + id ).Single()["Type"] );
        }

        [Fact]
        public void Medicare_is_refused_while_railroad_is_active_and_the_batch_rolls_back()
        {
            var id = RegisterPatient();
            SendOk( NewRailroad( id, new AddRailroadEligibility { CoverageType = "A", StartDate = new DateTime( 2013, 9, 1 ) } ) );

            // The AOB message is valid and goes first. The Medicare add after it fails with
            // PatientHasActiveRailroad, so both are undone.
            SendFails( "PatientHasActiveRailroad",
                new AddAobRoi { MessageId = "aob", PatientId = id, AobDate = DateTime.Today },
                NewMedicare( id, new AddMedicareEligibility { CoverageType = "A", StartDate = new DateTime( 2015, 1, 1 ) } ) );

            // No AOB record stays, and the list still holds only the railroad row.
            Assert.Empty( Get( "AssignmentOfBenefits/" + id ) );
            Assert.Equal( new[] { "RAIL ROAD" }, Get( "PatientInsurance/" + id ).Select( x => (string) x["Type"] ) );
        }

        [Fact]
        public void Railroad_is_refused_while_medicare_is_active_and_allowed_once_it_ended()
        {
            var id = RegisterPatient();
            var medicareId = SendOk( NewMedicare( id, new AddMedicareEligibility { CoverageType = "A", StartDate = new DateTime( 2015, 1, 1 ) } ) );

            // This railroad add carries no eligibilities, yet it is still refused while the
            // Medicare eligibility is open.
            SendFails( "PatientHasActiveMedicare", NewRailroad( id ) );
            // the handler saved the refused record all the same: the rollback takes it away
            Assert.Equal( new[] { "MEDICARE" }, Get( "PatientInsurance/" + id ).Select( x => (string) x["Type"] ) );

            var partA = (string) Get( "MedicareEligible/" + medicareId )["Eligibilities"].Single()["ID"];
            // Giving part A an end date in 2016 ends the Medicare coverage. The change repeats the
            // coverage type and start date along with the new end date.
            SendOk( new ChangeMedicareEligibility { MessageId = "end", ParentId = medicareId, EligibilityId = partA, CoverageType = "A", StartDate = new DateTime( 2015, 1, 1 ), EndDate = new DateTime( 2016, 1, 1 ) } );
            // The same railroad message refused above now goes through, and both rows are listed;
            // sorted, MEDICARE comes before RAIL ROAD.
            SendOk( NewRailroad( id ) );
            Assert.Equal( new[] { "MEDICARE", "RAIL ROAD" }, Get( "PatientInsurance/" + id ).Select( x => (string) x["Type"] ).OrderBy( x => x ) );
        }
    }
}
