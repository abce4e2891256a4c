/*
 * Logs unhandled MVC action exceptions through NLog, then lets HandleErrorAttribute produce its
 * error response.
 */
using System.Web.Mvc;
using NLog;

namespace Brinotec.Host
{
    public class LogErrorAttribute : HandleErrorAttribute
    {
        private readonly Logger logger;

        public LogErrorAttribute()
        {
            logger = LogManager.GetCurrentClassLogger();
        }

        public override void OnException( ExceptionContext filterContext )
        {
            // The action name comes from route values; the controller is formatted by ToString,
            // which gives its type name.
            var action = (string) filterContext.RouteData.Values["action"];
            logger.Log( LogLevel.Error, string.Format( "Unhandled exception in {0}:{1}", filterContext.Controller, action ) );
            logger.LogException( LogLevel.Error, filterContext.Exception.Message, filterContext.Exception );
            base.OnException( filterContext );
        }
    }
}
