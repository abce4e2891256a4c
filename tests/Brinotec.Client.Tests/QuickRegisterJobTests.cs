using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// Quick register's request: the popup sends QuickRegisterPatient (its fields as the module's map fills them from
    /// the view model; the map itself needs WPF's types, which Mono lacks) through the client's MessageService to the
    /// host's command service; the search header's query then finds the new patient, and the workspace opens it:
    /// banner, then the sensitivity check.
    /// </summary>
    [Collection("Client services")]
    public class QuickRegisterJobTests
    {
        private readonly SignedInClient client;

        public QuickRegisterJobTests(SignedInClient client)
        {
            this.client = client;
        }

        [Fact]
        public void QuickRegisteredPatientIsFoundAndOpens()
        {
            var last = "QR" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(8).ToArray()).ToUpper();
            var message = new QuickRegisterPatient
            {
                MessageId = Guid.NewGuid().ToString(), LastName = last, FirstName = "JOHN", GenderId = "M", ReasonForNoSsnId = "1",
                DateOfBirth = new DateTime(1980, 5, 1), DivisionId = "500", AutoGenerateHrn = true,
            };

            // The command is posted at once; its reply is handed on through Rx's ObserveOnDispatcher, which needs a WPF
            // dispatcher thread (no test thread has one, and Mono's WindowsBase lacks the synchronization context it
            // builds), so the test reads the command's effect instead.
            Record.Exception(() => client.MessageService.Execute(message));

            var watch = Stopwatch.StartNew();
            PatientSearch found;
            while ((found = SignedInClient.Wait(client.DataQueryService.GetDataItems<PatientSearch>("Patients", "Search", last).Take(10)).SingleOrDefault()) == null
                && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(200);
            }

            Assert.NotNull(found);
            var banner = SignedInClient.Wait(client.DataQueryService.GetDataItem<PatientBanner>("PatientBanner", found.ID)).Single();
            Assert.Equal(last + ",JOHN", banner.Name);
            Assert.Contains(banner.HealthRecordNumbers, h => h.Facility.Id == "500");
            var sensitivity = SignedInClient.Wait(client.DataQueryService.GetDataItem<SensitivePatientRecord>("CheckSensitivePatient", found.ID)).Single();
            bool denied, trackingRequired;
            string warning;
            Assert.False(new PatientWorkspaceViewModel().IsPatientSensitive(sensitivity, out denied, out trackingRequired, out warning));
        }
    }
}
