/*
 * Maps reference-data category strings to the Type registered for each, so a caller holding only
 * the string can find the class. Add registers a mapping, and ReferenceDataType resolves it.
 */
using System;
using System.Collections.Generic;

namespace Brinotec.Infrastructure
{
    public class ReferenceDataRoutingService : IReferenceDataRoutingService
    {
        private readonly ILogger log;
        private readonly Dictionary<string, Type> routingTable;

        public ReferenceDataRoutingService(ILogger logger)
        {
            routingTable = new Dictionary<string, Type>();
            log = logger;
        }

        public void Add<T>(string referenceDataType)
        {
            // The first registration for a key wins, and a later Add with the same key is ignored
            // without a log line. Keys compare case-sensitively.
            if (!routingTable.ContainsKey(referenceDataType))
            {
                log.Info("Mapping Reference Data Resource class: {0} -> {1}", typeof (T).Name, referenceDataType);
                routingTable.Add(referenceDataType, typeof(T));
            }
        }

        public Type ReferenceDataType(string referenceDataType)
        {
            if (!routingTable.ContainsKey(referenceDataType))
            {
                // Unknown keys return null rather than throwing.
                return null;
            }

            return routingTable[referenceDataType];
        }
    }
}
