/*
 * Reads ServerConfiguration entries, either one by service id or the whole list.
 */
using System.Collections.Generic;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure.Service
{
    public interface IFacilityConfigurationService
    {
        ServerConfiguration Get(string serviceId);
        IList<ServerConfiguration> Get();
    }
}
