/*
 * Holds process-wide request settings and builds WebQbservable queries that use GetClient as their
 * client factory. The static properties must be set before a query is subscribed, because each
 * request builds a new HttpClient from their current values.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;

namespace QueryProvider {
    public class WebQbservableContext {
        public static string UserId { get; set; }

        public static string ServerId { get; set; }

        public static List<string> Roles { get; set; }

        public static CookieContainer CookieJar { get; set; }

        public static Uri ApplicationBaseUri { get; set; }

        public static IQbservable<T> Query<T>(string resourceName, long division, string patientId, string mediaType, params object[] filters) {
            return new WebQbservable<T>(GetClient, resourceName, division, patientId, mediaType, false, filters);
        }

        /// <summary>
        /// A null or empty identifier adds no filter, so the path is just the resource name.
        /// </summary>
        public static IObservable<T> Single<T>(string resourceName, long division, string patientId, string mediaType, string uniqueIdentifier) {
            if (!string.IsNullOrEmpty(uniqueIdentifier)) {
                return new WebQbservable<T>(GetClient, resourceName, division, patientId, mediaType, true, uniqueIdentifier);
            }
            else {
                return new WebQbservable<T>(GetClient, resourceName, division, patientId, mediaType, true);
            }
        }

        internal static HttpClient GetClient(string mediaType) {
            // Only the root of ApplicationBaseUri is used as the base, so query paths resolve from
            // the site root.
            var baseUri = new Uri(ApplicationBaseUri, "/");
            var client = new HttpClient(new HttpClientHandler { UseCookies = true, CookieContainer = CookieJar });

            var type = new MediaTypeWithQualityHeaderValue(mediaType);

            client.BaseAddress = baseUri;
            client.DefaultRequestHeaders.Accept.Add(type);
            // Identity headers are added only when their values are set; the cookie jar is shared
            // by all clients, so session cookies carry across requests.
            if (ServerId != null) {
                client.DefaultRequestHeaders.Add("Server-ID", ServerId);
            }

            if (UserId != null) {
                client.DefaultRequestHeaders.Add("User-ID", UserId);
            }

            if (Roles != null) {
                client.DefaultRequestHeaders.Add("Roles", Roles);
            }
            return client;
        }
    }
}
