using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Testing;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// DataQueryService against the started host: reference data lists and their persistent cache, single items shared
    /// while their request runs and then kept in memory. (A cache hit is handed to the caller's WPF dispatcher thread,
    /// which a test has not: the tests look at the caches instead.)
    /// </summary>
    [Collection("Client services")]
    public class DataQueryServiceTests
    {
        private readonly SignedInClient client;

        public DataQueryServiceTests(SignedInClient client)
        {
            this.client = client;
        }

        [Fact]
        public void ReferenceDataComesFromTheHostAndStaysInThePersistentCache()
        {
            var service = client.DataQueryService;
            service.RemoveCachedReferenceData("Sex");

            var sexes = SignedInClient.Wait(service.GetReferenceData("Sex")).Single();

            Assert.Equal(new[] { "M", "F", "U" }, sexes.Select(x => x.Code));
            // Kept on disk: a client started later reads it from its own cache.
            Assert.Equal(3, new IsolatedStorageCacheEx().Get<List<ReferenceData>>("Sex").Count);

            // A search always asks the host, never with the patient in context, and leaves the cached list alone.
            var mark = HostClient.ReadLog().Length;
            client.AppContext.IsPatientInContext = true;
            client.AppContext.PatientId = "1";
            try
            {
                Assert.Equal("FEMALE", SignedInClient.Wait(service.GetReferenceData("Sex", "F")).Single().Single().Name);
            }
            finally
            {
                client.AppContext.IsPatientInContext = false;
                client.AppContext.PatientId = null;
            }

            var sent = HostClient.ReadLog().Substring(mark);
            Assert.Contains("GET " + HostClient.BaseAddress + "ReferenceData/Sex/F?div=500", sent);
            Assert.DoesNotContain("ReferenceData/Sex/F?div=500&patient", sent);
            Assert.Equal(3, client.CacheManager.PersistantCache.Get<List<ReferenceData>>("Sex").Count);

            service.RemoveCachedReferenceData("Sex");
            Assert.Null(client.CacheManager.PersistantCache.Get<List<ReferenceData>>("Sex"));
        }

        [Fact]
        public void SingleItemIsSharedWhileRequestedThenKeptInMemory()
        {
            var service = client.DataQueryService;
            Assert.Throws<ArgumentNullException>(() => service.GetDataItem<PatientBanner>("PatientBanner", ""));

            var banner = service.GetDataItem<PatientBanner>("PatientBanner", "1");
            Assert.Same(banner, service.GetDataItem<PatientBanner>("PatientBanner", "1"));
            Assert.Equal("PATIENT,TEST", SignedInClient.Wait(banner).Single().Name);
            Assert.Equal("PATIENT,TEST", client.CacheManager.MemoryCache.Get<PatientBanner>("PatientBanner_1").Name);

            // A refresh drops the kept item and asks the host again.
            var refreshed = service.GetDataItem<PatientBanner>("PatientBanner", "1", true);
            Assert.NotSame(banner, refreshed);
            Assert.Equal("666000101", SignedInClient.Wait(refreshed).Single().SocialSecurityNumber);
        }
    }
}
