/*
 * Reports whether a ward name is already in use by querying Ward entities through the injected
 * query repository.
 */
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.Adt.Services
{
    public class WardService : IWardService
    {
        private readonly IQueryRepository queryRepository;

        public WardService(IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
        }

        public bool IsWardNameTaken(string name)
        {
            // Returns true as soon as any ward matches the name exactly, so duplicate names still
            // give a single true.
            return queryRepository.Query<Ward>().Any(x => x.Name == name);
        }
    }
}
