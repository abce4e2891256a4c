/*
 * Sends one entity as a JSON POST to a resource under the application's root and returns a
 * LoadOperation whose Entity subject later carries the deserialized reply. The constructors fix
 * the target URL, the default headers and a cookie container shared with the caller. Post can then
 * be called once per entity, and each call returns its own LoadOperation.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Subjects;
using System.Windows;
using HttpContrib.Http;
using Newtonsoft.Json;

namespace QueryProvider {
    public class WebPostContext<T, TResult> {
        private readonly HttpClient client;
        private CookieContainer CookieContainer { get; set; }

        public WebPostContext(string resourceName, long division, Uri applicationUri, CookieContainer container, string userId, string serverId, System.Collections.Generic.List<string> roles) {
            // Only the root of applicationUri is kept, so any path on it is dropped: resource
            // Patients with division 5 gives root/Patients?div=5.
            var uriString = new Uri(applicationUri, "/").ToString().TrimEnd('/') + "/" + resourceName + CreateDivisionQuery(division);
            CookieContainer = container;

            var handler = new HttpClientHandler();
            handler.UseCookies = true;
            // The caller's container is used directly, so cookies the server sets are visible both
            // to the caller and to the Cookie value read after the reply.
            handler.CookieContainer = CookieContainer;
            client = new HttpClient(handler);

            client.BaseAddress = new Uri(uriString);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add("User-ID", userId);
            client.DefaultRequestHeaders.Add("Server-ID", serverId);
            // The roles list is sent as the values of a single Roles header.
            client.DefaultRequestHeaders.Add("Roles", roles);
        }

        public WebPostContext(string resourceName, Uri applicationUri, CookieContainer container) {
            var uriString = new Uri(applicationUri, "/").ToString().TrimEnd('/') + "/" + resourceName;
            CookieContainer = container;

            var handler = new HttpClientHandler();
            handler.UseCookies = true;
            handler.CookieContainer = CookieContainer;
            client = new HttpClient(handler);

            client.BaseAddress = new Uri(uriString);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Returns before the request finishes; Entity is a plain Subject that does not replay, so
        /// callers must subscribe to it before the reply is handled.
        /// </summary>
        public LoadOperation<TResult> Post(T entity) {
            var loadOperation = new LoadOperation<TResult> { Entity = new Subject<TResult>() };

            var serializer = new JsonSerializer();
            var stream = new MemoryStream();
            var writer = new JsonTextWriter(new StreamWriter(stream));
            var request = new HttpRequestMessage(HttpMethod.Post, client.BaseAddress);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            serializer.Serialize(writer, entity);
            writer.Flush();
            // Rewinds the buffer so StreamContent reads the JSON from its start rather than from
            // the end where the writer left it.
            stream.Seek(0, SeekOrigin.Begin);
            request.Content = new StreamContent(stream);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.SendAsync(request)
                .ContinueWith(t => Deployment.Current.Dispatcher.BeginInvoke(() => {
                    if (!t.IsFaulted && t.IsCompleted) {
                        var response = t.Result;
                        loadOperation.Cookie = CookieContainer.GetCookies(client.BaseAddress);
                        var result = response.ReadAsObject<T, TResult>();
                        loadOperation.Entity.OnNext(result);
                    }

                    if (t.IsFaulted) {
                        loadOperation.Entity.OnError(t.Exception);
                    }

                    loadOperation.Entity.OnCompleted();
                }));
            return loadOperation;
        }

        private static string CreateDivisionQuery(long division) {
            return "?div=" + division;
        }
    }
}
