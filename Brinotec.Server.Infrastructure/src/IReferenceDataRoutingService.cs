/*
 * Declares Add to map a reference-data name to a type, and lookup by name.
 */
using System;

namespace Brinotec.Infrastructure
{
    public interface IReferenceDataRoutingService
    {
        void Add<T>(string referenceDataType);
        Type ReferenceDataType(string referenceDataType);
    }
}
