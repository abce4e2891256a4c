/*
 * Looks up reference data by runtime Type rather than by generic parameter: list all, list by a
 * string value, or fetch one by key.
 */
using System;
using System.Collections;
using Brinotec.Common;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Infrastructure.Repository
{
    public interface IReferenceDataRepository
    {
        IList List(Type type);
        IList List(string value, Type type);
        IReferenceData Get(object key, Type type);
    }
}
