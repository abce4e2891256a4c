/*
 * Kinds of EDI transaction; values are implicit from zero, so reordering members renumbers them.
 */
namespace Brinotec.Modules.PatientInsurance.Domain.Constants
{
    public enum EdiTransactionType2
    {
        EligibilityInquiry,
        EligibilityResponse,
        InstitutionalHealthCareClaim,
        ProfesionalHealthCareClaim,
        Junk
    }
}
