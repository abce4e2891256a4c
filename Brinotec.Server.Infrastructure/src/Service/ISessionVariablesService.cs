/*
 * Applies a user id and location id as session variables for the given unit of work.
 */
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure.Service
{
    public interface ISessionVariablesService
    {
        void SetSessionVariables(IUnitOfWork unitOfWork, string userId, string locationId);
    }
}
