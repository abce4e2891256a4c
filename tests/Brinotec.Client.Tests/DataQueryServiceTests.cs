using System;
using System.Linq;
using Brinotec.Common.Models;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// DataQueryService against the started host: single items shared while their request runs and then kept in
    /// memory. (A cache hit is handed to the caller's WPF dispatcher thread, which a test has not: the tests look at
    /// the caches instead.)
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

        [Fact]
        public void SingleItemThatFailsIsAskedForAgain()
        {
            var service = client.DataQueryService;
            var failed = service.GetDataItem<PatientBanner>("NoSuchResource", "1");
            Assert.ThrowsAny<Exception>(() => SignedInClient.Wait(failed));

            Assert.NotSame(failed, service.GetDataItem<PatientBanner>("NoSuchResource", "1"));
        }
    }
}
