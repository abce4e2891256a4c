/*
 * Domain error codes for insurance conflicts, with explicit numbers starting at 3001.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public enum PatientInsuranceErrorCodes
    {
        PatientHasActiveMedicare = 3001,
        PatientHasActiveRailroad = 3002,
        InsurerAlreadyExist = 3003

    }
}
