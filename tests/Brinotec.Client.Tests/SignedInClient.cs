/*
 * Composes the client's context, cache and service types in a MEF container, points the shared
 * ApplicationContext at the test host and signs in before the tests read any service. The
 * constructor's order matters: SignIn reads HostUri and Cookie, and CurrentDivision comes from the
 * user the sign-in returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Net;
using System.Reactive.Linq;
using Brinotec.Client.Infrastructure.Messages;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Common.Models;
using Brinotec.Testing;
using QueryProvider;
using Xunit;

namespace Brinotec.Client.Tests
{
    /// <summary>
    /// The client's data and message services composed by MEF as the client's bootstrapper composes them (host address
    /// and cookie container first), signed in with the seeded user by the request SecurityService.Login posts, the
    /// context filled as LoginViewModel fills it. Answers arrive on the deployment's user-interface thread.
    /// </summary>
    public class SignedInClient
    {
        public SignedInClient()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(ApplicationContext), typeof(CacheManager), typeof(MemoryCache),
                typeof(IsolatedStorageCacheEx), typeof(DataQueryService), typeof(MessageService)));
            AppContext = container.GetExportedValue<ApplicationContext>();
            AppContext.HostUri = new Uri(HostClient.BaseAddress);
            AppContext.Cookie = new CookieContainer();
            // Takes the first user of the answer; an empty answer throws on the index, and a
            // failed or slow one throws through Wait.
            AppContext.CurrentUser = Wait(SignIn().Entity)[0];
            AppContext.LoggedInFacility = new ConfiguredFacility { Id = HostClient.Facility, Name = "BRINOTEC" };
            AppContext.CurrentDivision = AppContext.CurrentUser.DefaultDivision;
            AppContext.SessionContext = Guid.NewGuid();
            DataQueryService = container.GetExportedValue<IDataQueryService>();
            MessageService = container.GetExportedValue<IMessageService>();
            CacheManager = container.GetExportedValue<CacheManager>();
        }

        public ApplicationContext AppContext { get; private set; }

        public IDataQueryService DataQueryService { get; private set; }

        public IMessageService MessageService { get; private set; }

        public CacheManager CacheManager { get; private set; }

        public LoadOperation<User> SignIn()
        {
            var credentials = new Credentials { AccessCode = "BRINO1234", VerifyCode = "BRINOTEC#1", FacilityId = HostClient.Facility };
            return new WebPostContext<Credentials, User>("Login", AppContext.HostUri, AppContext.Cookie).Post(credentials);
        }

        public static IList<T> Wait<T>(IObservable<T> answer)
        {
            // ToList gathers every value until the answer completes, Timeout raises a
            // TimeoutException if it has not completed after 30 seconds, and Wait blocks,
            // rethrowing any error the answer reports.
            return answer.ToList().Timeout(TimeSpan.FromSeconds(30)).Wait();
        }
    }

    /// <summary>
    /// xUnit builds one SignedInClient for every test class of this collection and runs those
    /// classes one after another, so they share a single sign-in and its caches.
    /// </summary>
    [CollectionDefinition("Client services")]
    public class ClientServicesCollection : ICollectionFixture<SignedInClient>
    {
    }
}
