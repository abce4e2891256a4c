/*
 * Writes one info line per incoming request, with its HTTP method and full URI, to the NLog logger
 * named "LoggingChannel", then passes the request on unchanged; responses are not logged.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Brinotec.Infrastructure.Channels
{
    /// <summary>
    /// Logging channel
    /// </summary>
    public class LoggingChannel : DelegatingHandler
    {
        public LoggingChannel()
        {
            this.log = LogManager.GetLogger("LoggingChannel");
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            this.log.Info("Begin Request: {0} {1}", request.Method, request.RequestUri);
            return base.SendAsync(request, cancellationToken);
        }
        private readonly Logger log;
    }
}
