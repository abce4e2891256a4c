/*
 * Supplies InpatientWardParameters, either the defaults or those for one ward given its long
 * identifier.
 */
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IInpatientWardParametersService
    {
        InpatientWardParameters DefaultParameters();
        InpatientWardParameters ParametersForWard(long wardId);
    }
}
