/*
 * Two operations keyed by patient id, one for a patient update and one for a patient registration.
 */
namespace Brinotec.Infrastructure.Service
{
    public interface IPatientUpdateService
    {
        void PatientUpdate(string patientId);
        void PatientRegister(string patientId);
    }
}
