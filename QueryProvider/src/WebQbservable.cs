/*
 * Acts as both a LINQ query and its own provider over a web resource: operators applied to it
 * build an expression tree, and subscribing turns that tree into a relative GET URL and sends the
 * request. The path comes from the resource name and filters, and the query string comes from
 * ExpressionParser plus division and patient parameters. Each instance sends at most one request
 * per mode, caches its task, and on completion reports the result to registered observers on the
 * UI dispatcher. CreateQuery makes a fresh instance with the same settings and the larger
 * expression, so each composed query sends its own request.
 */
using QueryProvider.ExpressionParsers;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reactive.Linq;
using System.Windows;

using Brinotec.Client.Analytics;
using NLog;
using HttpContrib.Http;

namespace QueryProvider {
    public class WebQbservable<T> : IQbservable<T>, IQbservable, IObservable<T>, IOrderedQueryable<T>, IQueryable<T>, IEnumerable<T>, System.Collections.IEnumerable, IQueryable, IOrderedQueryable, IQbservableProvider, IQueryProvider {
        /// <summary>
        /// Observers registered through Subscribe, held without duplicates; additions and removals
        /// happen under syncLock, and completion handlers iterate over a copy.
        /// </summary>
        private readonly List<IObserver<T>> observers;
        private readonly Logger logger;
        private readonly long division;
        private readonly string patientId;

        /// <summary>
        /// Disposal handle returned by Subscribe; disposing it only removes the observer from the
        /// list and does not cancel the shared request.
        /// </summary>
        private class Unsubscriber : IDisposable {
            private readonly WebQbservable<T> provider;
            private readonly IObserver<T> observer;

            public Unsubscriber(WebQbservable<T> sv, IObserver<T> obs) {
                provider = sv;
                observer = obs;
            }
            public void Dispose() {
                if (provider != null) {
                    lock (provider.syncLock) {
                        provider.RemoveObserver(observer);
                    }
                }
            }
        }

        private readonly object syncLock = new object();

        /// <summary>
        /// Cached request tasks: the first subscriber starts the one matching Single, and later
        /// subscribers attach to that same task instead of sending another request.
        /// </summary>
        private System.Threading.Tasks.Task<T> singleTask;
        private System.Threading.Tasks.Task<IEnumerable<T>> multipleTask;

        Type IQueryable.ElementType {
            get {
                return ElementType;
            }
        }

        Expression IQueryable.Expression {
            get {
                // Exposes the stored tree wrapped in a TypeAs to IQueryable<T>, so callers see a
                // node typed as the query interface rather than as the concrete class.
                return Expression.TypeAs(Expression, typeof(IQueryable<T>));
            }
        }

        IQueryProvider IQueryable.Provider {
            get {
                return this;
            }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return default(IEnumerator<T>);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return default(IEnumerator<T>);
        }

        #region IQbservable<T> Members

        public IQbservableProvider Provider {
            get { return this; }
        }

        #endregion
        #region IObservable<T> Members

        /// <summary>
        /// Registers the observer, starts the request if none is cached for this mode, then
        /// attaches a continuation that delivers the outcome to every registered observer.
        /// Observers that subscribe after the task has finished still receive the result, because
        /// ContinueWith on a completed task is scheduled at once.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> obs) {
            lock (syncLock) {
                AddObserver(obs);

                var stopwatch = Brinotec.Client.Infrastructure.Util.Stopwatch.StartNew();

                if (Single && singleTask == null) {
                    var client = HttpClientFactory(MediaType);
                    var httpRequestUri = CreateHttpRequestUri();
                    singleTask = client.GetAsync(httpRequestUri)
                        .ContinueWith(t => {

                            // The elapsed time covers the span from this Subscribe call to the
                            // HTTP response; the analytics call is posted to the UI dispatcher.
                            stopwatch.Stop();
                            var time = stopwatch.ElapsedMilliseconds;
                            Deployment.Current.Dispatcher.BeginInvoke(() => {
                                new AnalyticsTracker().TrackResourceLoad(ResourceName, division, time);
                            });

                            // Deserializes the body as one T; the list request below reads it as
                            // IEnumerable<T> instead.
                            return t.Result.ReadAsObject<T, T>();
                        });
                }
                else
                if (!Single && multipleTask == null) {
                    var client = HttpClientFactory(MediaType);
                    var httpRequestUri = CreateHttpRequestUri();
                    multipleTask = client.GetAsync(httpRequestUri)
                        .ContinueWith(t => {

                            stopwatch.Stop();
                            var time = stopwatch.ElapsedMilliseconds;
                            Deployment.Current.Dispatcher.BeginInvoke(() => {
                                new AnalyticsTracker().TrackResourceLoad(ResourceName, division, time);
                            });

                            return t.Result.ReadAsObject<T, IEnumerable<T>>();
                        });
                }
            }

            if (singleTask == null && multipleTask == null) return null;

            if (Single && singleTask != null) {

                singleTask.ContinueWith(t => {
                    return Deployment.Current.Dispatcher.BeginInvoke(() => {
                        // Single mode: a value is followed by OnCompleted for each observer, a
                        // null result completes without a value, and a fault sends OnError.
                        if (!t.IsFaulted && t.IsCompleted && t.Result != null) {
                            // We are sending the item to each of the observers.
                            foreach (var observer in observers.ToList()) {
                                observer.OnNext(t.Result);
                                observer.OnCompleted();
                            }
                        }
                        else if (!t.IsFaulted && t.Result == null) {
                            foreach (var observer in observers.ToList()) {
                                observer.OnCompleted();
                            }
                        }
                        else {
                            // The fault is logged once per continuation, and then each observer
                            // receives the aggregate exception.
                            logger.ErrorException(string.Format("Exception in Single Subscribe."), t.Exception);
                            foreach (var observer in observers.ToList()) {
                                observer.OnError(t.Exception);
                            }
                        }
                    });
                });
            }
            else {

                multipleTask.ContinueWith(t => {
                    return Deployment.Current.Dispatcher.BeginInvoke(() => {
                        if (!t.IsFaulted && t.IsCompleted && t.Result != null) {
                            // Each observer receives every item in order, and OnCompleted is sent
                            // only after all observers have received their items.
                            var observerList = observers.ToList();

                            // We are sending the item to each of the observerList.
                            foreach (var observer in observerList) {
                                foreach (var item in t.Result) {
                                    observer.OnNext(item);
                                }
                            }

                            foreach (var observer in observerList) {
                                observer.OnCompleted();
                            }
                        }
                        else {
                            logger.ErrorException(string.Format("Exception in Multiple Subscribe."), t.Exception);

                            foreach (var observer in observers.ToList()) {
                                observer.OnError(t.Exception);
                            }
                        }
                    });
                });
            }

            return new Unsubscriber(this, obs);
        }

        /// <summary>
        /// Builds the URL relative to the client's base address: resource Patients, filter 42,
        /// division 7, patient p1 and no LINQ operators give Patients/42?div=7&amp;patient=p1.
        /// </summary>
        private string CreateHttpRequestUri() {

            // Create the Text for any Query Filters or Odata Methods
            var query = GetQueryText(Expression);

            // Create the Query appended with additional Query Filters for Division/Patient
            query = CreateDivisionQuery(query);

            // Create the Path Text for any Method Filters/Additional Resource or needed ids for singler resources
            var path = CreatePath(ResourceName, QueryFilters);

            string[] badStrings = {
                                      "!", "@", "#", "$", "%", "^", "*", "(", ")", "*", "+",
                                      "\\", "_", "<", ">"
                                  };

            // The listed characters are deleted from the resource name and filter text before
            // escaping, so they never appear in the request path.
            foreach (var badString in badStrings.Where(path.Contains)) {
                path = path.Replace(badString, "");
            }

            // Percent-encodes characters such as spaces that are not allowed in a URI path.
            path = Uri.EscapeUriString(path);

            // A path ending with a slash requests all items explicitly.
            if (path.Last() == '/') {
                // A trailing slash comes from an empty filter, as in Patients plus an empty id
                // giving Patients/, which becomes Patients/~all.
                path += "~all";
            }

            if (string.IsNullOrEmpty(query)) {
                return path;
            }

            return path + "?" + query;
        }

        /// <summary>
        /// Adds div, and patient when it is set, to the query: division 0 leaves the text
        /// unchanged, and ReferenceData requests never carry the patient. If a query already
        /// exists, the new parameters follow an ampersand; if there is none, they start the string.
        /// </summary>
        private string CreateDivisionQuery(string expression) {

            // Create the Division Query
            if (division != 0) {
                if (string.IsNullOrWhiteSpace(expression)) {
                    expression = "div=" + division;
                    if (!string.IsNullOrEmpty(patientId) && ResourceName != "ReferenceData") {
                        expression = expression + "&patient=" + patientId;
                    }
                }
                else {
                    expression = expression + "&div=" + division;
                    if (!string.IsNullOrEmpty(patientId) && ResourceName != "ReferenceData") {
                        expression = expression + "&patient=" + patientId;
                    }
                }
            }

            return expression;
        }
        #endregion
        #region IQueryProvider Members

        /// <summary>
        /// The new instance copies the settings but has its own observers and cached tasks, so
        /// subscribing to it sends a new request for the larger expression.
        /// </summary>
        public IQbservable<T0> CreateQuery<T0>(Expression expression) {
            return new WebQbservable<T0>(HttpClientFactory, ResourceName, division, patientId, MediaType, Single, QueryFilters) { Expression = expression };
        }

        private static string GetQueryText(Expression expression) {
            if (expression == null) {
                // A null tree yields an empty query, to which only the division parameters may be
                // added.
                return "";
            }

            var parser = new ExpressionParser(expression);
            return parser.Parse();
        }

        private static string CreatePath(string resourceName, ICollection<object> filters) {
            if (filters == null || filters.Count == 0) {
                return resourceName;
            }

            // Each filter is appended after a slash using ToString: Patients with filters 42 and
            // notes gives Patients/42/notes.
            return filters.Aggregate(resourceName, (current, filter) => current + "/" + filter.ToString());
        }

        IQueryable<T0> IQueryProvider.CreateQuery<T0>(Expression expression) {
            return new WebQbservable<T0>(HttpClientFactory, ResourceName, division, patientId, MediaType, Single, QueryFilters) { Expression = expression };
        }

        IQueryable IQueryProvider.CreateQuery(Expression expression) {
            return new WebQbservable<T>(HttpClientFactory, ResourceName, division, patientId, MediaType, Single, QueryFilters) { Expression = expression };
        }

        T0 IQueryProvider.Execute<T0>(Expression expression) {
            return default(T0);
        }

        object IQueryProvider.Execute(Expression expression) {
            return null;
        }
        #endregion

        /// <summary>
        /// Sets only the logger and the expression; the resource, client factory and observer list
        /// are left unset.
        /// </summary>
        internal WebQbservable(Expression expression) {
            logger = LogManager.GetCurrentClassLogger();
            Expression = expression;
        }

        internal Func<string, HttpClient> HttpClientFactory { get; set; }

        internal bool Single { get; set; }

        internal string ResourceName { get; set; }

        internal string MediaType { get; set; }

        internal object[] QueryFilters { get; set; }

        /// <summary>
        /// The root expression is a constant holding this instance; LINQ operators wrap it, and
        /// CreateQuery carries the wrapped tree into new instances.
        /// </summary>
        internal WebQbservable(Func<string, HttpClient> client, string resourceName, long division, string patientId, string mediaType, bool single, params object[] queryFilters) {
            logger = LogManager.GetCurrentClassLogger();
            Expression = Expression.Constant(this);
            HttpClientFactory = client;
            ResourceName = resourceName;
            Single = single;
            QueryFilters = queryFilters;
            MediaType = mediaType;
            this.division = division;
            this.patientId = patientId;

            observers = new List<IObserver<T>>();
        }

        public Type ElementType {
            get { return typeof(T); }
        }

        public Expression Expression { get; private set; }

        /// <summary>
        /// Subscribing the same observer twice keeps a single entry.
        /// </summary>
        private void AddObserver(IObserver<T> obs) {
            if (!observers.Contains(obs)) {
                observers.Add(obs);
            }
        }

        private void RemoveObserver(IObserver<T> obs) {

            observers.Remove(obs);
        }
    }
}
