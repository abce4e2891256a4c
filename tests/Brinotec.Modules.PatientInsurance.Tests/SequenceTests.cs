/*
 * Drives a category prioritizing sequence through its whole life for one patient and one effective
 * date. A pair of AddCategorySequence messages builds the sequence. A second pair, whose first
 * entry sets DeletePrevious, replaces it in the opposite order. RemoveCategorySequence then clears
 * it. Results are read back through the search, group and resource sequence group queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Modules.PatientInsurance.Messages;
using Xunit;

namespace Brinotec.Modules.PatientInsurance.Tests
{
    /// <summary>
    /// Category prioritizing sequences as the sequence edit view saves them (one message an insurer, the first
    /// replacing the category's sequence of that date) and the sequence list removes them.
    /// </summary>
    public class SequenceTests : InsuranceTest
    {
        /// <summary>
        /// Builds one entry for category "M". The priority feeds both MessageId and PolicyNumber,
        /// so "P-2" later picks out the priority-2 entry, and first sets DeletePrevious.
        /// </summary>
        private static AddCategorySequence Entry( string patientId, string insurerId, int priority, DateTime effective, bool first )
        {
            return new AddCategorySequence
            {
                MessageId = "seq" + priority, PatientId = patientId, InsurerId = insurerId, CategoryId = "M", Priority = priority, EffectiveDateOfPriority = effective,
                EligStartDate = new DateTime( 2015, 1, 1 ), CovergaeType = "A", PolicyNumber = "P-" + priority, RecordPtr = patientId + "||1", DeletePrevious = first, DateTimeOfEntry = DateTime.Now
            };
        }

        /// <summary>
        /// Flattens the items of every group with the given effective date and returns their
        /// insurer names by ascending priority. Items left over from a replaced sequence would show
        /// up as extra names.
        /// </summary>
        private List<string> Sequence( string patientId, DateTime effective )
        {
            return Get( "CategoryPrioritizingSequence/Search/" + patientId ).Where( x => (DateTime) x["EffectiveDateOfPriority"] == effective )
                .SelectMany( x => x["GroupItems"] ).OrderBy( x => (int) x["Priority"] ).Select( x => (string) x["InsurerName"] ).ToList();
        }

        [Fact]
        public void A_sequence_is_saved_replaced_and_removed()
        {
            var id = RegisterPatient();
            var effective = new DateTime( 2024, 1, 1 );
            // The returned ID is expected to be that of the last entry sent, the priority-2 one,
            // as the policy number check below shows.
            var entryId = SendOk( Entry( id, Medicare.ToString(), 1, effective, true ), Entry( id, BlueShield.ToString(), 2, effective, false ) );
            Assert.Equal( new[] { "MEDICARE", "BLUE SHIELD" }, Sequence( id, effective ) );
            var group = Get( "CategoryPrioritizingSequence/" + (string) Get( "CategoryPrioritizingSequence/Search/" + id ).Single()["ID"] );
            Assert.Equal( "P-2", (string) group["GroupItems"].Single( x => (string) x["ID"] == entryId )["PolicyNumber"] );
            Assert.Equal( "MEDICAL", (string) Get( "ResourceSequenceGroup/" + id ).Single()["Category"]["Name"] );

            // Because the first entry of this pair sets DeletePrevious, the pair replaces the
            // sequence rather than adding to it, leaving exactly two names in the new order.
            SendOk( Entry( id, BlueShield.ToString(), 1, effective, true ), Entry( id, Medicare.ToString(), 2, effective, false ) );
            Assert.Equal( new[] { "BLUE SHIELD", "MEDICARE" }, Sequence( id, effective ) );

            SendOk( new RemoveCategorySequence { MessageId = "remove", PatientId = id, EffectiveDateOfPriority = effective, CategoryId = "M" } );
            Assert.Empty( Get( "CategoryPrioritizingSequence/Search/" + id ) );
        }
    }
}
