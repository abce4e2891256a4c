/*
 * Exercises the incomplete chart a discharge opens, using the test base's message and query
 * helpers. Each test sends ADT messages with SendOk, whose returned ID feeds later messages and
 * URLs. It then reads the result back as JSON from the query endpoints and asserts on its fields.
 * DischargedChart builds the discharged stay that the chart tests start from. The statistics tests
 * read the last IncompleteChartStatus row before acting and compare counts afterwards as
 * increments, so they hold however many charts are already in the store.
 */
using System;
using System.Linq;
using Brinotec.Modules.Adt.Messages;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brinotec.Modules.Adt.Tests
{
    /// <summary>The incomplete charts a discharge opens: their deficiencies and status dates, the chart deficiency list and the chart statistics.</summary>
    public class IncompleteChartTests : AdtTest
    {
        /// <summary>Admits and discharges a new patient on the days given; returns the incomplete chart of the stay.</summary>
        private JToken DischargedChart( DateTime admitted, DateTime discharged )
        {
            var patient = NewPatient();
            var ward = NewWard( 1 );
            // Admit returns the admission ID as a string, so it is parsed to the long that
            // DischargePatient takes.
            var admission = Admit( patient, ward, 0, admitted );
            SendOk( new DischargePatient { MessageId = "discharge", AdmissionId = long.Parse( admission ), PatientId = patient, WardLocationId = ward.Id, DischargeDateTime = discharged, FacilityMovementTypeId = RegularDischarge, DischargeStatusId = 1 } );
            // Single fails the test unless the new patient has exactly one incomplete chart after
            // the discharge.
            return Get( "PatientIncompleteCharts/" + patient ).Single();
        }

        [Fact]
        public void Deficiencies_added_to_a_chart_keep_it_incomplete_until_resolved()
        {
            // The stay runs from a day no other test uses to the next day.
            var day = UniqueDay();
            var chart = (long) DischargedChart( day, day.AddDays( 1 ) )["ID"];
            // The two searches differ only in the IsChartIncomplete filter, so the same chart can
            // be seen moving from one list to the other.
            var incomplete = "IncompleteChart/Search/JONES?$filter=IsChartIncomplete eq true";
            var complete = "IncompleteChart/Search/JONES?$filter=IsChartIncomplete eq false";

            // SendOk returns the ID of the new deficiency entry. It is matched against the
            // provider row's ID and later passed back as IncompleteChartDeficiencyId to resolve
            // it.
            var deficiency = SendOk( new AddDeficiencyToIncompleteChart { MessageId = "add", IncompleteChartId = chart, ProviderId = OtherProvider, ChartDeficiencyId = "102", Comments = "UNSIGNED ORDERS", DateDelinquent = DateTime.Today.AddDays( 30 ) } );
            var provider = Get( "IncompleteChart/" + chart )["Providers"].Single();
            Assert.Equal( deficiency, (string) provider["ID"] );
            Assert.Equal( "JONES,MARY", (string) provider["ProviderName"] );
            // The deficiency is sent as ChartDeficiencyId "102" and is expected back by its name.
            Assert.Equal( "PHYSICIAN SIGNATURE", (string) provider["ChartDeficiency"]["Name"] );
            Assert.Equal( "UNSIGNED ORDERS", (string) provider["Comments"] );
            Assert.Equal( DateTime.Today.AddDays( 30 ), (DateTime) provider["DateDelinquent"] );
            // With one unresolved deficiency the chart counts as incomplete and reports one active
            // deficiency.
            Assert.True( (bool) Get( "IncompleteChart/" + chart )["IsChartIncomplete"] );
            Assert.Equal( 1, (int) Get( "IncompleteChart/" + chart )["ActiveDeficiencies"] );
            Assert.Contains( chart, Get( incomplete ).Select( x => (long) x["ID"] ) );

            // Resolving sets a resolved date five days after admission and replaces the comment.
            SendOk( new ChangeIncompleteChartDeficiency { MessageId = "resolve", IncompleteChartId = chart, IncompleteChartDeficiencyId = deficiency, DateResolved = day.AddDays( 5 ), Comments = "SIGNED" } );
            provider = Get( "IncompleteChart/" + chart )["Providers"].Single();
            Assert.Equal( day.AddDays( 5 ), (DateTime) provider["DateResolved"] );
            Assert.Equal( "SIGNED", (string) provider["Comments"] );
            // Once its only deficiency is resolved, the chart is no longer incomplete and Progress
            // reads 1.
            Assert.False( (bool) Get( "IncompleteChart/" + chart )["IsChartIncomplete"] );
            Assert.Equal( 1, (int) Get( "IncompleteChart/" + chart )["Progress"] );
            Assert.DoesNotContain( chart, Get( incomplete ).Select( x => (long) x["ID"] ) );
            Assert.Contains( chart, Get( complete ).Select( x => (long) x["ID"] ) );
        }

        [Fact]
        public void ChangePatientIncompleteChart_records_the_coding_and_billing_and_the_statistics_count_it()
        {
            // This is the last statistics row before the new discharge; the assertions below
            // compare against it.
            var before = Get( "IncompleteChartStatus" ).Last();
            // The discharge is today, so it lands in the row for the current month.
            var chart = DischargedChart( DateTime.Today.AddDays( -1 ), DateTime.Today );

            // All four status dates are today. Provider codes the chart and OtherProvider prepares
            // the bill.
            SendOk( new ChangePatientIncompleteChart
            {
                MessageId = "status", IncompleteChartId = (string) chart["ID"], ChartCodedById = Provider, BillPrepDoneById = OtherProvider, Comments = "CODED",
                DateChartReceived = DateTime.Today, DateChartCoded = DateTime.Today, DateBillPrepCompleted = DateTime.Today, DateBilled = DateTime.Today
            } );

            // The search result is replaced by the full chart read from the single-chart endpoint.
            chart = Get( "IncompleteChart/" + chart["ID"] );
            Assert.Equal( DateTime.Today, (DateTime) chart["DateChartCoded"] );
            Assert.Equal( DateTime.Today, (DateTime) chart["DateBilled"] );
            Assert.Equal( "SMITH,JOHN A", (string) chart["ChartCodedBy"]["Name"] );
            Assert.Equal( "JONES,MARY", (string) chart["BillPrepDoneBy"]["Name"] );
            Assert.Equal( "CODED", (string) chart["Comments"] );
            var statistics = Get( "IncompleteChartStatus" );
            // Seven rows are expected. The last is keyed to the first day of the current month;
            // for example, a today of the 17th gives the 1st of that month.
            Assert.Equal( 7, statistics.Count() );
            var month = statistics.Last();
            Assert.Equal( new DateTime( DateTime.Today.Year, DateTime.Today.Month, 1 ), (DateTime) month["ID"] );
            // Discharged, Coded and Exported each rise by exactly one for this one chart.
            Assert.Equal( (int) before["Discharged"] + 1, (int) month["Discharged"] );
            Assert.Equal( (int) before["Coded"] + 1, (int) month["Coded"] );
            Assert.Equal( (int) before["Exported"] + 1, (int) month["Exported"] );
        }

        [Fact]
        public void A_chart_billed_before_it_is_coded_counts_as_an_error()
        {
            var before = Get( "IncompleteChartStatus" ).Last();
            var chart = DischargedChart( DateTime.Today.AddDays( -1 ), DateTime.Today );

            // Only DateBilled is set, with no coded date.
            SendOk( new ChangePatientIncompleteChart { MessageId = "billed", IncompleteChartId = (string) chart["ID"], DateBilled = DateTime.Today } );

            // That billing without coding raises the current month's Errors count by one.
            Assert.Equal( (int) before["Errors"] + 1, (int) Get( "IncompleteChartStatus" ).Last()["Errors"] );
        }

        [Fact]
        public void Chart_deficiencies_are_added_and_changed()
        {
            // A unique name keeps the name search below down to this one deficiency.
            var name = UniqueName( "DEF" );

            // The GroupId sent comes back as the Grouping field.
            var id = SendOk( new AddChartDeficiency { MessageId = "add", Name = name, Synonym = "X1", GroupId = "O", Active = true } );
            var deficiency = Get( "ChartDeficiency/" + id );
            Assert.Equal( name, (string) deficiency["Name"] );
            Assert.Equal( "O", (string) deficiency["Grouping"] );
            Assert.Equal( id, (string) Get( "ChartDeficiencies/Search/" + name ).Single()["ID"] );

            // ChangeChartDeficiency takes a long ID, so the string from SendOk is parsed. Every
            // field changes, including Active, which turns off.
            SendOk( new ChangeChartDeficiency { MessageId = "change", ChartDeficiencyId = long.Parse( id ), Name = name + "S", Synonym = "X2", GroupId = "D", Active = false } );
            deficiency = Get( "ChartDeficiency/" + id );
            Assert.Equal( name + "S", (string) deficiency["Name"] );
            Assert.Equal( "X2", (string) deficiency["Synonym"] );
            Assert.Equal( "D", (string) deficiency["Grouping"] );
            Assert.False( (bool) deficiency["Active"] );
        }
    }
}
