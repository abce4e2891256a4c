/*
 * Accepts a log entry posted over HTTP and writes it through NLog under the logger name the caller
 * supplies, so client-side events land in the same logging pipeline as server events.
 */
using NLog;
using System;
using System.Web.Http;

namespace Brinotec.Common.Resources
{
    public class LoggingController : ApiController
    {
        public bool Post(LogModel obj)
        {
            
            // The level string is parsed by NLog, and the same logger name is also stamped on the
            // event itself.
            Logger logger = LogManager.GetLogger(obj.LoggerName);
            var log = new LogEventInfo(LogLevel.FromString(obj.Level), obj.LoggerName, obj.Message);

            // Only the exception text is carried over, wrapped in a fresh Exception, so there is
            // no stack trace or original exception type.
            if (!string.IsNullOrEmpty(obj.Exception)) log.Exception = new Exception(obj.Exception);
            if (!string.IsNullOrEmpty(obj.Context)) log.Properties.Add("sessionContext", obj.Context);

            logger.Log(log);
            // The result is true whenever logging returns without throwing.
            return true;
        }
    }

    public class LogModel
    {
        public string Message { get; set; }
        public string LoggerName { get; set; }
        public string Level { get; set; }
        public string Exception { get; set; }
        public string Context { get; set; }
    }
}
