/*
 * Ten action kinds with no explicit values, so each member's number is its position counting from
 * zero.
 */
namespace Brinotec.Modules.Adt.Shared.Signals
{
    public enum InpatientAdmissionAction
    {
        Admission,
        Transfer,
        Discharge,
        Misc,
        Admit,
        Move,
        BedType,
        AdmittedPatientReverted,
        AdmittedPatientArrived,
        PatientDemographicChanged
    }
}
