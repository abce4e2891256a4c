/*
 * Adapts NLog to NHibernate's IInternalLogger. Each call is forwarded to the one wrapped NLog
 * logger at the same level, and each level check reads that logger's matching flag.
 */
using System;
using NHibernate;

namespace Brinotec.Infrastructure.Common.Logging
{
    /// <summary>
    /// One NHibernate internal logger over one NLog logger.
    /// </summary>
    public class CommonLoggingLogger : IInternalLogger
    {
        private readonly NLog.Logger logger;

        public CommonLoggingLogger(NLog.Logger logger)
        {
            this.logger = logger;
        }

        public bool IsErrorEnabled { get { return logger.IsErrorEnabled; } }
        public bool IsFatalEnabled { get { return logger.IsFatalEnabled; } }
        public bool IsDebugEnabled { get { return logger.IsDebugEnabled; } }
        public bool IsInfoEnabled { get { return logger.IsInfoEnabled; } }
        public bool IsWarnEnabled { get { return logger.IsWarnEnabled; } }

        public void Error(object message) { logger.Error(message); }
        /// <summary>
        /// NLog's overload takes the exception first and a string message, so the message object is
        /// converted with Convert.ToString, which gives an empty string for null.
        /// </summary>
        public void Error(object message, Exception exception) { logger.Error(exception, Convert.ToString(message)); }
        /// <summary>
        /// The format string and arguments are passed through, so NLog does the formatting.
        /// </summary>
        public void ErrorFormat(string format, params object[] args) { logger.Error(format, args); }
        public void Fatal(object message) { logger.Fatal(message); }
        public void Fatal(object message, Exception exception) { logger.Fatal(exception, Convert.ToString(message)); }
        public void Debug(object message) { logger.Debug(message); }
        public void Debug(object message, Exception exception) { logger.Debug(exception, Convert.ToString(message)); }
        public void DebugFormat(string format, params object[] args) { logger.Debug(format, args); }
        public void Info(object message) { logger.Info(message); }
        public void Info(object message, Exception exception) { logger.Info(exception, Convert.ToString(message)); }
        public void InfoFormat(string format, params object[] args) { logger.Info(format, args); }
        public void Warn(object message) { logger.Warn(message); }
        public void Warn(object message, Exception exception) { logger.Warn(exception, Convert.ToString(message)); }
        public void WarnFormat(string format, params object[] args) { logger.Warn(format, args); }
    }
}
