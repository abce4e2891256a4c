using System;
using System.Linq;
using System.Net.Http;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientWorkspace.ViewModels;
using Brinotec.Testing;
using HttpContrib.Http;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// Quick register's request: the popup sends QuickRegisterPatient (its fields as the module's map fills them from
    /// the view model; the map itself needs WPF's types, which Mono lacks) to the host's command service; the search
    /// header's query then finds the new patient, and the workspace opens it: banner, then the sensitivity check.
    /// </summary>
    public class QuickRegisterJobTests
    {
        [Fact]
        public void QuickRegisteredPatientIsFoundAndOpens()
        {
            var last = "QR" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).Take(8).ToArray()).ToUpper();
            var message = new QuickRegisterPatient
            {
                MessageId = Guid.NewGuid().ToString(), LastName = last, FirstName = "JOHN", GenderId = "M", ReasonForNoSsnId = "1",
                DateOfBirth = new DateTime(1980, 5, 1), DivisionId = "500", AutoGenerateHrn = true,
            };

            using (var host = new HostClient())
            {
                host.Login("BRINO1234", "BRINOTEC#1");
                var response = host.Send(message).Single();
                Assert.Equal(ResponseType.Success, response.ResponseType);
                Assert.False(string.IsNullOrEmpty(response.EntityId));

                var found = host.Get("Patients/Search/" + last + "?$top=10&div=" + host.Division);
                Assert.Equal(response.EntityId, (string)found.Single()["ID"]);

                // Read as the client's queries read it (HttpContrib's ReadAsObject).
                var banner = new HttpResponseMessage { Content = new StringContent(host.GetText("PatientBanner/" + response.EntityId + "?div=" + host.Division)) }
                    .ReadAsObject<PatientBanner, PatientBanner>();
                Assert.Equal(last + ",JOHN", banner.Name);
                Assert.Contains(banner.HealthRecordNumbers, h => h.Facility.Id == "500");
                var sensitivity = host.Get("CheckSensitivePatient/" + response.EntityId + "?div=" + host.Division).ToObject<SensitivePatientRecord>();
                bool denied, trackingRequired;
                string warning;
                Assert.False(new PatientWorkspaceViewModel().IsPatientSensitive(sensitivity, out denied, out trackingRequired, out warning));
            }
        }
    }
}
