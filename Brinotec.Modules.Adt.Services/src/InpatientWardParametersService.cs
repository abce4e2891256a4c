/*
 * Provides inpatient ward parameters, either as a blank default object or as the stored record for
 * one ward read through the query repository.
 */
namespace Brinotec.Modules.Adt.Services
{
    using System.Linq;
    using Brinotec.Infrastructure.Repository;
    using Brinotec.Modules.Adt.Shared.Models;

    public class InpatientWardParametersService : IInpatientWardParametersService
    {
        private readonly IQueryRepository repository;

        public InpatientWardParametersService(IQueryRepository repository)
        {
            this.repository = repository;
        }

        public InpatientWardParameters DefaultParameters()
        {
            return new InpatientWardParameters();
        }

        public InpatientWardParameters ParametersForWard(long wardId)
        {
            // Returns null when no stored record has a ward with this ID; if several match, it
            // returns the first one the query yields.
            return this.repository.Query<InpatientWardParameters>().FirstOrDefault(x => x.Ward.ID == wardId);
        }
    }
}
