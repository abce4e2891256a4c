/*
 * Fetches data from the server through the static WebQbservableContext and, for some calls, keeps
 * the results in the memory or persistent cache of the imported CacheManager. The AppContext
 * setter puts the cookie and host URI into that static context, and each query first refreshes the
 * context's user, facility and role settings. Single items and cached lists are looked up in the
 * memory cache first, then in observablesInFlight, which lets concurrent callers for the same key
 * share one pending observable. Only on a miss is a new query built, and its results are cached as
 * they arrive. Reference data lists use the persistent cache instead, and plain item queries and
 * posts are not cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Xml.Linq;

using global::QueryProvider;

using Brinotec.Client.Analytics;
using Brinotec.Common;
using Brinotec.Common.Models;

using NLog;

namespace Brinotec.Client.Infrastructure.Services
{
    /// <summary>
    /// MEF exports this class as IDataQueryService, and the two imported properties below must be
    /// filled before any query method runs, because each of those methods reads AppContext or
    /// CacheManager.
    /// </summary>
    [Export(typeof(IDataQueryService))]
    public class DataQueryService : IDataQueryService
    {
        private readonly Logger logger;
        private ApplicationContext appContext;
        /// <summary>
        /// This sentinel search text means the whole list, and GetReferenceData caches only
        /// requests made with it.
        /// </summary>
        private const string All = "~all";

        public DataQueryService()
        {
            this.logger = LogManager.GetCurrentClassLogger();
        }

        [Import]
	    public ApplicationContext AppContext
        {
            get { return this.appContext; }
            set
            {
                // The setter writes into static WebQbservableContext settings, so the cookie and
                // host URI apply to every query made through that context, not only to queries
                // from this instance.
                this.appContext = value;

                // Set the authentication information for the Web Query Observable Context
                WebQbservableContext.CookieJar = this.appContext.Cookie;
                WebQbservableContext.ApplicationBaseUri = this.appContext.HostUri;
            }
        }

        [Import]
	    public CacheManager CacheManager { get; set; }

        public IObservable<XElement> GetModuleCatalog()
        {
            this.logger.Info("Loading Module Catalog");
            // uniqueId is null here, so GetDataItemInternal neither caches the catalog nor shares
            // an in-flight request. Each call therefore queries the server and asks for text/xml.
            const int MinutesInCache = 2;
            return this.GetDataItemInternal<XElement>("ModuleCatalog", null, MinutesInCache, "text/xml");
        }

        public IObservable<T> GetDataItem<T>(string resourceName, string uniqueId, bool refresh = false, int minutesInCache = 5) where T : class
        {
            if (string.IsNullOrEmpty(uniqueId))
            {
                throw new ArgumentNullException("uniqueId", "Unique ID is required to get a single object");
            }

            if (refresh)
            {
                // This uses the same key format that GetDataItemInternal builds: resource
                // "Patient" and id "42" give "Patient_42". Removing the entry sends the next
                // lookup to the server, but a request already in flight for that key is still
                // shared.
                var key = resourceName + "_" + uniqueId;
                if (this.CacheManager.MemoryCache.Get<T>(key) != null)
                {
                    this.CacheManager.MemoryCache.Remove(key);
                }
            }

            return this.GetDataItemInternal<T>(resourceName, uniqueId, minutesInCache);
        }

        /// <summary>
        /// Reads GET ReferenceData/{resourceName}/{searchText} as one list. A full list ("~all") is
        /// kept in the persistent cache under resourceName and served from there while it holds
        /// items; a search is always sent to the server.
        /// </summary>
        public IObservable<IList<ReferenceData>> GetReferenceData(string resourceName, string searchText = All)
        {
            var cacheable = searchText == All;
            if (cacheable)
            {
                var cached = this.CacheManager.PersistantCache.Get<List<ReferenceData>>(resourceName);
                if (cached != null && cached.Count > 0)
                {
                    return Observable.Return<IList<ReferenceData>>(cached).ObserveOnDispatcher();
                }
            }

            // With no current division, the query is sent with division 0.
            var divisionId = this.AppContext.CurrentDivision != null ? this.AppContext.CurrentDivision.ID : 0;
            this.UpdateWebQbservableContext();
            var result = WebQbservableContext.Query<ReferenceData>("ReferenceData", divisionId, null, "application/json", resourceName, searchText)
                .AsObservable()
                .ToList();

            if (!cacheable)
            {
                return result;
            }

            // Do runs its action on each subscription's result, so every subscriber that gets a
            // non-empty list rewrites the persistent entry. An empty list is not stored, and the
            // next call queries the server again.
            return result.Do(list =>
                {
                    if (list.Count > 0)
                    {
                        this.CacheManager.PersistantCache.Add(resourceName, list);
                    }
                });
        }

        public void RemoveCachedReferenceData(string resourceName)
        {
            // The entry is removed only when a non-empty list is stored, and an absent or empty
            // entry is left as is.
            var cached = this.CacheManager.PersistantCache.Get<List<ReferenceData>>(resourceName);
            if (cached != null && cached.Count > 0)
            {
                this.CacheManager.PersistantCache.Remove(resourceName);
            }
        }

	    public IObservable<TResult> GetData<T, TResult>(string resourceName, T searchParams) where T : class where TResult : class
	    {
		    // Unlike the query methods, this reads CurrentDivision, CurrentUser and
		    // LoggedInFacility without null checks, so all three must be set before calling.
		    // searchParams is posted, and the observable of the response entity is returned.
		    var q = new WebPostContext<T, TResult>(resourceName, this.AppContext.CurrentDivision.ID, this.AppContext.HostUri, this.appContext.Cookie,
		                                           this.AppContext.CurrentUser.Id, this.AppContext.LoggedInFacility.Id, this.AppContext.CurrentUser.Roles);

		    return q.Post(searchParams).Entity;
	    }

        private IObservable<T> GetDataItemInternal<T>(string resourceName, string uniqueId, int minutesInCache, string mediaType = "application/json") where T : class
        {
            string key = null;
            // If uniqueId is null, don't bother caching this
            if (!string.IsNullOrEmpty(uniqueId))
            {
                key = resourceName + "_" + uniqueId;
                T cached = null;

                // A cache hit is replayed through Defer and Create, so each subscriber gets the
                // cached item and then completion, delivered on the dispatcher thread.
                if ((cached = this.CacheManager.MemoryCache.Get<T>(key)) != null)
                {
                    return Observable.Defer(() => Observable.Create<T>(
                        x =>
                            {
                                x.OnNext(cached);
                                x.OnCompleted();
                                return () => { };
                            })).ObserveOnDispatcher();
                }
            }

            if (key != null)
            {
                lock (this.observablesInFlight)
                {
                    if (this.observablesInFlight.ContainsKey(key))
                    {
                        // The dictionary holds object values, so an entry stored for a different
                        // type under the same key casts to null here, and a new request is made.
                        var resultObservable = this.observablesInFlight[key] as IObservable<T>;
                        if (resultObservable != null)
                        {
                            return resultObservable; 
                        }
                    }
                }
            }

            // The patient id is sent only when a patient is in context; otherwise it is null.
            var patientId = this.AppContext.IsPatientInContext ? this.AppContext.PatientId : null;

	        this.UpdateWebQbservableContext();
            var result = WebQbservableContext.Single<T>(resourceName, this.AppContext.CurrentDivision.ID, patientId, mediaType, uniqueId);

            if (key != null)
            {
                lock (this.observablesInFlight)
                {
                    this.observablesInFlight[key] = result;
                }
                // The in-flight entry is removed and the item cached on the first value; a request
                // that errors or completes empty clears its in-flight entry too, and its error is
                // left to the callers' own subscriptions.
                result.Subscribe(
                    p =>
                        {
                            lock (this.observablesInFlight)
                            {
                                this.observablesInFlight.Remove(key);
                                // A null item clears the in-flight entry but is not cached.
                                if (p != null)
                                {
                                    this.CacheManager.MemoryCache.Add(key, p, TimeSpan.FromMinutes(minutesInCache));
                                }
                            }
                        },
                    ex =>
                        {
                            lock (this.observablesInFlight)
                            {
                                this.observablesInFlight.Remove(key);
                            }
                        },
                    () =>
                        {
                            lock (this.observablesInFlight)
                            {
                                this.observablesInFlight.Remove(key);
                            }
                        });   
            }

            return result;
        }

        /// <summary>
        /// Returns the query itself, with no caching or in-flight sharing. When searchText is
        /// given, it is passed as the single query argument.
        /// </summary>
        public IQbservable<T> GetDataItems<T>(string resourceName, string searchText = null) where T : class
        {
            var patientId = this.AppContext.IsPatientInContext ? this.AppContext.PatientId : null;
	        this.UpdateWebQbservableContext();

            return searchText != null ?
                       WebQbservableContext.Query<T>(resourceName, this.AppContext.CurrentDivision.ID, patientId, "application/json", new object[] { searchText }) :
                       WebQbservableContext.Query<T>(resourceName, this.AppContext.CurrentDivision.ID, patientId, "application/json");
        }

        public IQbservable<T> GetDataItems<T>(string resourceName, params string[] filters) where T : class
        {
            var patientId = this.AppContext.IsPatientInContext ? this.AppContext.PatientId : null;
			this.UpdateWebQbservableContext();

            // Each filter string is passed as one query argument, in order.
            return WebQbservableContext.Query<T>(resourceName, this.AppContext.CurrentDivision.ID, patientId, "application/json", filters);
        }

        /// <summary>
        /// Shared by GetDataItemInternal and GetCachedDataItems and locked on itself, it maps a
        /// cache key to the observable of the request for that key. An entry is added when the
        /// request is built and removed by that request's own subscription, on its first value for
        /// single items, or on completion or error.
        /// </summary>
        private readonly Dictionary<string, object> observablesInFlight = new Dictionary<string, object>();

        public IObservable<IList<T>> GetCachedDataItems<T>(string resourceName, string searchText = null, bool refresh = false, int minutesInCache = 5) where T : class
        {
            // The key is resourceName alone when searchText is null, and resourceName_searchText
            // otherwise; "Drugs" and "asp" give "Drugs_asp".
            var key = searchText != null ? resourceName + "_" + searchText : resourceName;

            if (refresh && this.CacheManager.MemoryCache.Get<List<T>>(key) != null)
            {
                this.CacheManager.MemoryCache.Remove(key);
            }

            var cached = this.CacheManager.MemoryCache.Get<List<T>>(key);
            // An empty cached list counts as a miss, so a query that returned nothing is run
            // again.
            if (cached != null && cached.Count > 0)
            {
                return Observable.Defer(() => Observable.Create<List<T>>(
                    observer =>
                        {
                            observer.OnNext(cached);
                            observer.OnCompleted();
                            return () => { };
                        })).ObserveOnDispatcher();
            }

            if (key != null)
            {
                lock (this.observablesInFlight)
                {
                    if (this.observablesInFlight.ContainsKey(key))
                    {
                        var resultObservable = this.observablesInFlight[key] as IObservable<IList<T>>;
                        if (resultObservable != null)
                        {
                            return resultObservable; 
                        }
                    }
                }
            }

            // With no current division, the query is sent with division 0.
            var divisionId = this.AppContext.CurrentDivision != null ? this.AppContext.CurrentDivision.ID : 0;
            var patientId = this.AppContext.IsPatientInContext ? this.AppContext.PatientId : null;
	        this.UpdateWebQbservableContext();
            var queryResult = (searchText != null ? 
                         WebQbservableContext.Query<T>(resourceName, divisionId, patientId, "application/json", searchText) :
                         WebQbservableContext.Query<T>(resourceName, divisionId, patientId, "application/json")).AsObservable();

            // Buffer(500) emits lists of up to 500 items; each list is added to those already
            // cached under the key, so a result longer than 500 is cached whole.
            var result = queryResult.Buffer(500);

            if (key != null)
            {
                lock (this.observablesInFlight)
                {
                    this.observablesInFlight[key] = result;
                }

                // The in-flight entry is cleared on completion or error; the error is left to the
                // callers' own subscriptions.
                result.Subscribe(
                    p =>
                        {
                            if (p != null)
                            {
                                // For example, 1200 results arrive as lists of 500, 500 and 200,
                                // so the entry holds 500, then 1000, then 1200 items. Each Add
                                // stores a new CacheItem, which restarts the entry's lifetime from
                                // this buffer.
                                this.CacheManager.MemoryCache.Add(key, (this.CacheManager.MemoryCache.Get<List<T>>(key) ?? new List<T>()).Concat(p).ToList(), TimeSpan.FromMinutes(minutesInCache));
                            }
                        },
                    ex =>
                        {
                            lock (this.observablesInFlight)
                            {
                                this.observablesInFlight.Remove(key);
                            }
                        },
                    () =>
                        {
                            lock (this.observablesInFlight)
                            {
                                this.observablesInFlight.Remove(key);
                            }
                        });
            }

            return result;
        }

        private void UpdateWebQbservableContext()
        {
            // Each query method calls this just before building its query, so the static user,
            // server and role settings match the current AppContext. A missing user or facility
            // sets the matching settings to null.
            WebQbservableContext.UserId = this.appContext.CurrentUser != null ? this.appContext.CurrentUser.Id : null;
            WebQbservableContext.ServerId = this.appContext.LoggedInFacility != null ? this.appContext.LoggedInFacility.Id : null;
            WebQbservableContext.Roles = this.appContext.CurrentUser != null ? this.appContext.CurrentUser.Roles : null;
        }
    }
}
