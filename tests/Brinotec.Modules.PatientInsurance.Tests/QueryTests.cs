/*
 * Reads seeded patients and reference lists through the query routes and checks the shapes the
 * views rely on. Most tests only call Get and compare names or types, sorting first wherever the
 * route's order is not under test. Where several routes serve the same data, the tests compare
 * their whole text, so the routes stay interchangeable. The navigation tests post an insurer
 * choice and check which edit view, key and value come back. For Medicare and railroad, they also
 * check which record the other coverage would conflict with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Models;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// The insurance views' reads of the seeded patients (90-seed-insurance.sql) that no command test reads back, the
    /// module's reference lists, and the insurer navigation that picks the edit view for a chosen insurer.
    /// </summary>
    public class QueryTests : InsuranceTest
    {
        [Fact]
        public void The_benefits_view_lists_every_coverage_with_its_periods()
        {
            // The patient id goes both in the path and in the patient query parameter.
            var benefits = Get( "PatientBenefits/" + Alice + "?patient=" + Alice );
            Assert.Equal( "INSURED,ALICE", (string) benefits["Name"] );
            // The current AOB date is compared with a date 30 days before today, so the seeded AOB
            // date must track the day the test runs.
            Assert.Equal( DateTime.Today.AddDays( -30 ), (DateTime) benefits["CurrentAobDate"] );
            // The benefits view and the insurance list must both show the same five coverage
            // types. The expected array is already in the sorted order the reads are put into.
            var types = new[] { "GUARANTOR", "MEDICARE", "PRIVATE", "THIRD PARTY LIABILITY", "WORKMANS COMPENSATION" };
            Assert.Equal( types, benefits["AlternateResources"].Select( x => (string) x["Type"] ).OrderBy( x => x ) );
            Assert.Equal( types, Get( "PatientInsurance/" + Alice ).Select( x => (string) x["Type"] ).OrderBy( x => x ) );
            var medicare = benefits["AlternateResources"].Single( x => (string) x["Type"] == "MEDICARE" );
            Assert.Equal( "Active", (string) medicare["Status"] );
            // The Medicare resource is reported Active and lists both of its eligibilities.
            Assert.Equal( 2, medicare["Eligibilities"].Count() );
        }

        [Fact]
        public void The_sequences_list_the_coverages_a_patient_can_order()
        {
            // Each entry reads as the insurer name, a space and the coverage. Entries without a
            // coverage end in a bare trailing space, which is why two expected strings are the
            // insurer name followed by a space.
            var coverages = Get( "AlternateResourceDetail/Search/" + Alice ).Select( x => (string) x["InsurerName"] + " " + (string) x["Coverage"] ).OrderBy( x => x );
            Assert.Equal( new[] { "BLUE SHIELD ", "BLUE SHIELD ", "BLUE SHIELD GOLD PLAN", "MEDICARE A", "MEDICARE B" }, coverages );
            // The search, detail and sequence routes are compared by their whole JSON text, so
            // they must return the same entries in the same order.
            Assert.Equal( Get( "AlternateResourceDetail/Search/" + Alice ).ToString(), Get( "AlternateResourceDetail/" + Alice ).ToString() );
            Assert.Equal( Get( "AlternateResourceDetail/" + Alice ).ToString(), Get( "ResourceSequence/" + Alice ).ToString() );
            var group = Get( "ResourceSequenceGroup/" + Alice ).Single();
            // The sequence order is compared as stored, without sorting, and Medicare comes first.
            Assert.Equal( new[] { "MEDICARE", "BLUE SHIELD" }, group["Sequence"].Select( x => (string) x["InsurerName"] ) );
            // The search form of the sequence-group route must return the same single group.
            Assert.Equal( group.ToString(), Get( "ResourceSequenceGroup/Search/" + Alice ).Single().ToString() );
        }

        [Fact]
        public void The_pick_lists_find_plans_by_insurer_visit_types_and_a_guarantor_patient()
        {
            // Plans can be looked up by insurer id or by a fragment of the insurer name, and both
            // lookups find the one seeded plan.
            Assert.Equal( new[] { "GOLD PLAN" }, Get( "CoverageType/Search/" + BlueShield ).Select( x => (string) x["Name"] ) );
            Assert.Equal( new[] { "GOLD PLAN" }, Get( "CoverageType/Search/BLUE" ).Select( x => (string) x["Name"] ) );
            Assert.Equal( "GOLD PLAN", (string) Get( "CoverageType/301" )["Name"] );
            // A lower-case fragment matches OUTPATIENT alone, so visit-type search ignores case
            // and matches the start of a name.
            Assert.Equal( new[] { "OUTPATIENT" }, Get( "VisitTypes/Search/out" ).Select( x => (string) x["Name"] ) );
            Assert.Equal( "INSURED,ALICE", (string) Get( "GuarantorInsurer/" + Alice + "-P" )["Name"] );
        }

        [Fact]
        public void The_module_reference_lists_answer_whole_and_by_search()
        {
            // Each list name maps to one entry that the whole list must contain.
            var lists = new Dictionary<string, string>
            {
                { "MedicareSuffix", "C1" }, { "MedicareBeneficiary", "NEITHER" }, { "MedicareSecondaryReason", "WORKING AGED" },
                { "HoldersEmploymentStatus", "RETIRED" }, { "RailroadPrefix", "MA" }, { "RailroadBeneficiary", "NEITHER" }, { "ClaimStatus", "DENIED" },
                { "SequenceCategory", "DENTAL" }, { "CaseType", "VETERANS BENEFITS" }, { "Status", "CLOSED" }, { "PatientApplicationType", "MEDICAID" },
                { "OverallStatusOfApplication", "RESUBMITTED" }, { "ApplicationSubmittedVia", "FAX" }, { "EligibilityServiceType", "HOSPITAL INPATIENT" },
                { "AuthorizationType", "OUTPATIENT" }, { "AuthorizationStatus", "APPROVED" }, { "ServiceCategory", "HOME HEALTH" }, { "CoveragePlanType", "PPO" },
                { "EntitledToMedicareBasedOn", "DISABILITY" }
            };
            foreach ( var list in lists )
            {
                // The list name is passed as the failure message, so a failing run names the list
                // that lacked its entry.
                Assert.True( Get( "ReferenceData/" + list.Key + "/~all" ).Any( x => (string) x["Name"] == list.Value ), list.Key );
            }
            // A lower-case fragment searches a single list and must match exactly one name.
            Assert.Equal( new[] { "HOME HEALTH" }, Get( "ReferenceData/ServiceCategory/home" ).Select( x => (string) x["Name"] ) );
        }

        /// <summary>
        /// Posts an insurer choice to the navigation route for the host's division and returns the
        /// typed result. The insurer id is sent as text, and the screen-display code stays null
        /// unless a caller gives one.
        /// </summary>
        private InsurerNavigationResult Navigate( string patientId, long insurerId, string insurerType, string screenDisplay = null )
        {
            return Host.Post<InsurerNavigationResult>( "InsuranceNavigation?div=" + Host.Division,
                new InsurerSelectionParameters { PatientId = patientId, InsurerId = insurerId.ToString(), InsurerTypeCode = insurerType, ScreenDisplayCode = screenDisplay } );
        }

        [Fact]
        public void Navigation_opens_the_edit_view_of_the_insurer_type()
        {
            // A type-D insurer opens the Medicaid view keyed by InsurerId, with the chosen
            // insurer's id as the value.
            var result = Navigate( Alice, Medicaid, "D" );
            Assert.Equal( new[] { "MedicaidEditView", "InsurerId", Medicaid.ToString() }, new[] { result.NavigationUri, result.Key, result.Value } );
            // For type K the screen-display code decides: P opens the private-insurance view and N
            // the Medicaid one.
            Assert.Equal( "PrivateInsuranceEditView", Navigate( Alice, BlueShield, "K", "P" ).NavigationUri );
            Assert.Equal( "MedicaidEditView", Navigate( Alice, BlueShield, "K", "N" ).NavigationUri );
            // Types W, T and H need no screen-display code.
            Assert.Equal( "WorkmansCompEditView", Navigate( Alice, BlueShield, "W" ).NavigationUri );
            Assert.Equal( "ThirdPartyLiabilityEditView", Navigate( Alice, BlueShield, "T" ).NavigationUri );
            Assert.Equal( "PrivateInsuranceEditView", Navigate( Alice, BlueShield, "H" ).NavigationUri );
        }

        [Fact]
        public void Navigation_to_medicare_or_railroad_opens_the_patients_record_or_names_the_other_as_conflict()
        {
            // the insurer's type code, as the insurer selector sends it
            var medicare = (string) Get( "Insurer/" + Medicare )["InsurerType"]["Code"];
            // The patient in Alice has a Medicare record, so the view opens that record. The key
            // is InsuranceId, the value is the patient id, and no conflict view is named.
            var result = Navigate( Alice, Medicare, medicare );
            Assert.Equal( new[] { "MedicareEditView", "InsuranceId", Alice, null }, new[] { result.NavigationUri, result.Key, result.Value, result.ConflictNavigationUri } );

            // The patient in Carol holds railroad coverage instead. Medicare therefore opens keyed
            // by InsurerId, and the railroad view is named as the conflict, with the patient id as
            // its value.
            result = Navigate( Carol, Medicare, medicare );
            Assert.Equal( new[] { "MedicareEditView", "InsurerId", "2", "RailRoadEditView", Carol }, new[] { result.NavigationUri, result.Key, result.Value, result.ConflictNavigationUri, result.ConflictValue } );

            // Asking for railroad with the code MD opens that patient's railroad record, keyed by
            // InsuranceId.
            result = Navigate( Carol, Railroad, "MD" );
            Assert.Equal( new[] { "RailRoadEditView", "InsuranceId", Carol }, new[] { result.NavigationUri, result.Key, result.Value } );
            // For the patient in Alice, the railroad view opens keyed by InsurerId and names that
            // patient's Medicare record as the conflict.
            result = Navigate( Alice, Railroad, (string) Get( "Insurer/" + Railroad )["InsurerType"]["Code"] );
            Assert.Equal( new[] { "RailRoadEditView", "InsurerId", "MedicareEditView", Alice }, new[] { result.NavigationUri, result.Key, result.ConflictNavigationUri, result.ConflictValue } );
        }
    }
}
