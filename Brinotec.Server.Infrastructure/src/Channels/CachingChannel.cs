/*
 * Lets the rest of the pipeline produce the response, then marks it no-cache and adds a Vary:
 * Accept-Encoding header before it goes back to the client.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Brinotec.Infrastructure.Channels
{
    
    /// <summary>
    /// Basic caching channel. This filter ensures that each request goes to path given and the intermediaries
    /// along the way should never cache
    /// </summary>
    public class CachingChannel : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // ExecuteSynchronously runs the header changes on the thread that completed the inner
            // task. task.Result rethrows if the inner handler failed, so the returned task is
            // faulted too.
            return base.SendAsync(request, cancellationToken).ContinueWith((task) =>
            {
                task.Result.Headers.CacheControl = new CacheControlHeaderValue() { NoCache = true };
                task.Result.Headers.Add("Vary", "Accept-Encoding");
                return task.Result;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
