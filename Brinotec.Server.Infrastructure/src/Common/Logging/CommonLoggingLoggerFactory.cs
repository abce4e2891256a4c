/*
 * Supplies NHibernate's internal loggers as wrappers around NLog loggers. A type's logger is keyed
 * by its short name, so same-named types from different namespaces share one logger.
 */
using System;
using NHibernate;

namespace Brinotec.Infrastructure.Common.Logging
{
    public class CommonLoggingLoggerFactory : ILoggerFactory
    {
        #region Implementation of ILoggerFactory

        public IInternalLogger LoggerFor(string keyName)
        {
            return new CommonLoggingLogger(NLog.LogManager.GetLogger(keyName));
        }

        public IInternalLogger LoggerFor(Type type)
        {
            return LoggerFor(type.Name);
        }

        #endregion
    }
}
