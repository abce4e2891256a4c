using Brinotec.Infrastructure.Constants;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Tells the database which user and division the session works for, through
    /// Core_SetSessionVariablesQ, so its routines and views can read them.
    /// </summary>
    public class SessionVariablesService : ISessionVariablesService
    {
        public void SetSessionVariables(IUnitOfWork unitOfWork, string userId, string locationId)
        {
            new StoredProcedureService(unitOfWork).Execute(StoreProcedures.CoreSetSessionVariablesQ, userId, locationId);
        }
    }
}
