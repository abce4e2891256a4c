/*
 * Derives a user's role names from that user's menu names and key names.
 */
using System.Collections.Generic;

namespace Brinotec.Infrastructure.Service
{
    public interface IRoleMappingService
    {
        IEnumerable<string> GetRolesForUser(
            IEnumerable<string> menus,
            IEnumerable<string> keys);
    }
}
