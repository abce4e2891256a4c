/*
 * Adapts the application's ILogger interface to NLog. Each instance writes to the NLog logger
 * named by the class name given to its constructor, and every method forwards at the matching
 * level.
 */
using System;
using NLog;

namespace Brinotec.Infrastructure
{
    public class NLogLogger : ILogger
    {
        private readonly Logger logger;

        public NLogLogger(string currentClassName)
        {
            logger = LogManager.GetLogger(currentClassName);
        }

        public void Info(string message)
        {
            logger.Info(message);
        }

        public void Info(string message, params object[] args)
        {
            logger.Info(message, args);
        }

        public void Debug(string message)
        {
            logger.Debug(message);
        }

        public void Error(string message)
        {
            logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            // ErrorException logs at Error level with the exception attached.
            logger.ErrorException(message, exception);
        }
    }
}
