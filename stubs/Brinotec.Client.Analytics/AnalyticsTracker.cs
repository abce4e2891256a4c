// Stand-in for the analytics service's client tracker: no analytics server here, each tracked event goes to the log.
using NLog;

namespace Brinotec.Client.Analytics
{
    /// <summary>
    /// Records a login, a page view or a resource load with its division and time in milliseconds.
    /// </summary>
    public class AnalyticsTracker
    {
        private static readonly Logger logger = LogManager.GetLogger("Analytics");

        public void TrackLogin(long division, int elapsedMilliseconds)
        {
            logger.Info("Login division={0} time={1}ms", division, elapsedMilliseconds);
        }

        public void TrackPage(string pageUri, long division)
        {
            logger.Info("Page {0} division={1}", pageUri, division);
        }

        public void TrackResourceLoad(string resourceName, long division, int elapsedMilliseconds)
        {
            logger.Info("Resource {0} division={1} time={2}ms", resourceName, division, elapsedMilliseconds);
        }
    }
}
