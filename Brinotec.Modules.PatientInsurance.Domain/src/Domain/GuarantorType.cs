/*
 * Who guarantees payment; explicit values keep each member's number fixed if members are
 * reordered.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public enum GuarantorType
    {
        Employer = 0,
        Insurer = 1,
        Patient = 2
    }
}
