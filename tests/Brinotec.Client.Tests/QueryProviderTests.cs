/*
 * Queries sent through client.DataQueryService.GetDataItems do nothing until subscribed.
 * SignedInClient.Wait runs each one against the host, and the test then checks two things: the
 * request line the host logged after a mark taken just before the query, and the rows that came
 * back. The log is read by offset, so a test sees only the requests made since its own mark, not
 * the whole log. The SignedInClient fixture, and its AppContext, is shared by the "Client
 * services" collection. Query shapes the provider cannot translate are checked to fail with
 * InvalidQueryException when subscribed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Testing;
using QueryProvider;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// The query provider as the client's services use it against the started host: LINQ queries sent as the
    /// OData options the host applies (the request lines read back from the host's log).
    /// </summary>
    [Collection("Client services")]
    public class QueryProviderTests
    {
        /// <summary>
        /// Shared with the other tests of the collection, so any change a test makes to
        /// client.AppContext must be undone before that test ends.
        /// </summary>
        private readonly SignedInClient client;

        public QueryProviderTests(SignedInClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// The mark is the log length taken before the query, so Substring(mark) holds only the
        /// lines written since then.
        /// </summary>
        private static string SentSince(int mark)
        {
            // The log keeps the request's escaped commas and slashes.
            return Uri.UnescapeDataString(HostClient.ReadLog().Substring(mark));
        }

        [Fact]
        public void FilteredQueryIsSentAsODataOptionsAndAnsweredByTheHost()
        {
            // A fresh random name, so the Name ne clause excludes no real language and the
            // asserted request text can only come from this run.
            var token = Guid.NewGuid().ToString("N");
            var mark = HostClient.ReadLog().Length;

            // Take before Skip, as the search boxes page: the host skips first, then takes.
            var languages = SignedInClient.Wait(client.DataQueryService.GetDataItems<Languages>("Language", "Search", "~all")
                .Where(x => x.Name.Contains("ISH") || x.Name.StartsWith("NAV") || x.Name.EndsWith("KEE"))
                .Where(x => x.Name != token && x.Iso6391Code != null)
                .Take(1).Skip(1)
                .OrderByDescending(x => x.CensusCode));

            // OrderByDescending is called last, yet $orderby comes before $skip and $top: the
            // options are written in a fixed order whatever the call order. Each Where becomes one
            // parenthesized group, the groups are joined by "and", and Contains becomes
            // substringof with the text first. Of the matches sorted by CensusCode descending, one
            // row is skipped and the next is taken, which is NAVAJO.
            Assert.Contains("GET " + HostClient.BaseAddress + "Language/Search/~all?$filter=(substringof('ISH',Name) eq true or startswith(Name,'NAV') eq true"
                + " or endswith(Name,'KEE') eq true) and (Name ne '" + token + "' and Iso6391Code ne null)&$orderby=CensusCode desc&$skip=1&$top=1&div=500", SentSince(mark));
            Assert.Equal(new[] { "NAVAJO" }, languages.Select(x => x.Name));
        }

        [Fact]
        public void FilterComparesNumbersDatesBooleansAndPathsAndNamesThePatientInContext()
        {
            var mark = HostClient.ReadLog().Length;
            // && binds tighter than ||, so no parentheses are written here, and the DateTime
            // becomes datetime'2030-01-02T00:00:00'.
            var communities = SignedInClient.Wait(client.DataQueryService.GetDataItems<Community>("Community", "Search", "~all")
                .Where(x => x.ID > 1 && x.ID <= 3 || x.InactiveDate >= new DateTime(2030, 1, 2)));
            // client.AppContext.CurrentDivision.ID is evaluated on the client and sent as the
            // constant 500, while the member path x.Institution.ID is written as Institution/ID.
            var locations = SignedInClient.Wait(client.DataQueryService.GetDataItems<HospitalLocation>("HospitalLocation", "Search", "~all")
                .Where(x => x.Institution.ID == client.AppContext.CurrentDivision.ID && x.Name.StartsWith("6")));

            // With a patient in context, the provider appends patient=1 after div, as the third
            // assertion below shows.
            client.AppContext.IsPatientInContext = true;
            client.AppContext.PatientId = "1";
            try
            {
                // The patient banner's flags.
                var flags = SignedInClient.Wait(client.DataQueryService.GetDataItems<PatientRecordFlag>("PatientRecordFlags", "1").Where(x => x.Active == true));
                Assert.Equal(new[] { "BEHAVIORAL" }, flags.Select(x => x.LocalFlagName));
            }
            finally
            {
                // Restored in finally because the client is shared; otherwise later queries would
                // carry patient=1.
                client.AppContext.IsPatientInContext = false;
                client.AppContext.PatientId = null;
            }

            var sent = SentSince(mark);
            // Contains rather than Equal, because the text since the mark holds all three
            // requests.
            Assert.Contains("Community/Search/~all?$filter=ID gt 1 and ID le 3 or InactiveDate ge datetime'2030-01-02T00:00:00'&div=500", sent);
            // No $orderby was sent, so the names are sorted here before they are compared.
            Assert.Equal(new[] { "BIRDTOWN", "WOLFETOWN" }, communities.Select(x => x.Name).OrderBy(x => x));
            Assert.Contains("HospitalLocation/Search/~all?$filter=Institution/ID eq 500 and startswith(Name,'6') eq true&div=500", sent);
            Assert.Equal(new[] { "6 SOUTH" }, locations.Select(x => x.Name));
            // Active == true is written as Active eq true, and patient follows div.
            Assert.Contains("PatientRecordFlags/1?$filter=Active eq true&div=500&patient=1", sent);
        }

        [Fact]
        public void AnOrGroupUnderAndKeepsItsParentheses()
        {
            var mark = HostClient.ReadLog().Length;
            var communities = SignedInClient.Wait(client.DataQueryService.GetDataItems<Community>("Community", "Search", "~all")
                .Where(x => x.ID > 1 && (x.Name.StartsWith("W") || x.ID == 1)));

            // The Or nested under an And keeps its own parentheses, unlike the And under Or in the
            // previous test. The expected text includes the space the provider writes before the
            // closing parenthesis.
            Assert.Contains("Community/Search/~all?$filter=ID gt 1 and (startswith(Name,'W') eq true or ID eq 1 )&div=500", SentSince(mark));
            Assert.Equal(new[] { "WOLFETOWN" }, communities.Select(x => x.Name));
        }

        [Fact]
        public void UnsupportedQueryShapesRaiseTheirMessages()
        {
            // No request is made here: each Refused call below subscribes to a query built on this
            // one, and translation fails before anything is sent.
            var languages = client.DataQueryService.GetDataItems<Languages>("Language", "Search", "~all");
            // Because missing is null, missing.ToUpper() yields no value for the provider to send;
            // the third assertion expects the message for that case.
            string missing = null;

            Assert.Equal("Client Query must ExpressionType 'Select' not supported.", Refused(languages.Select(x => x.Name)));
            Assert.Equal("Client Query must Unsupported where expression.", Refused(languages.Where(x => x.Name.Trim() == "ENGLISH")));
            Assert.Equal("Client Query must Expression NotSupported to Obtain a Value.", Refused(languages.Where(x => x.Name == missing.ToUpper())));
            Assert.Equal("Client Query must Unsupported OrderBy expression.", Refused(languages.OrderBy(x => x.Name + x.Code)));
            // The expected message embeds state.ToString(), so it is built from the same instance
            // that is used in the query.
            var state = new State();
            Assert.Equal("Client Query must Constant '" + state + "' not supported.",
                Refused(client.DataQueryService.GetDataItems<Community>("Community", "Search", "~all").Where(x => x.State == state)));
        }

        /// <summary>
        /// Expects Subscribe itself to throw, which means the shape is rejected while the query is
        /// translated and the empty observer never receives anything.
        /// </summary>
        private static string Refused<T>(IObservable<T> query)
        {
            return Assert.Throws<InvalidQueryException>(() => query.Subscribe(Observer.Create<T>(_ => { }))).Message;
        }

        [Fact]
        public void AnErrorAnswerEndsTheQueryWithTheError()
        {
            // Languages have no StcocommCode: the host refuses the filter (400).
            var error = Assert.Throws<AggregateException>(() => SignedInClient.Wait(client.DataQueryService
                .GetDataItems<Community>("Language", "Search", "~all").Where(x => x.StcocommCode == "3702101")));

            // Wait wraps the failure in an AggregateException; after Flatten, exactly one inner
            // exception must remain, and it must be the HttpRequestException from the 400 answer.
            Assert.IsType<HttpRequestException>(error.Flatten().InnerExceptions.Single());
        }
    }
}
