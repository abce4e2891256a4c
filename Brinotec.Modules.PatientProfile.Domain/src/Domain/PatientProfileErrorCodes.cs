/*
 * Error codes for duplicate SSN, duplicate HRN and existing employer, numbered from 1001.
 */
namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public enum PatientProfileErrorCodes
    {
        DuplicateSsnNotAllowed = 1001,
        DuplicateHrnNotAllowed = 1002,
        EmployerAlreadyExist = 1003,
    }
}
