/*
 * Supplies GarralinAdtParameters, either the defaults or those for one institution given its long
 * identifier.
 */
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Services
{
    public interface IGarralinAdtParametersService
    {
        GarralinAdtParameters DefaultParameters();
        GarralinAdtParameters ParametersForDivision(long institutionIen);
    }
}
