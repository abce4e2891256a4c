using System.Collections.Generic;
using System.Linq;
using Brinotec.Infrastructure.Core;
using Ninject;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Maps menu options and security keys to the role names the application checks, from the
    /// mapping held by the database of the current request (named query GetRolesForUser).
    /// </summary>
    public class RoleMappingService : IRoleMappingService
    {
        private readonly IKernel kernel;

        public RoleMappingService(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public IEnumerable<string> GetRolesForUser(IEnumerable<string> menus, IEnumerable<string> keys)
        {
            var query = kernel.Get<IUnitOfWork>().Session.GetNamedQuery("GetRolesForUser");
            query.SetParameter(0, string.Join("^", menus.Where(x => x != null)));
            query.SetParameter(1, string.Join("^", keys.Where(x => x != null)));
            return query.List<string>();
        }
    }
}
