/*
 * Announces, for one patient id, whether that patient now has notes; both values are fixed at
 * construction.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class PatientHasNotesChangedEvent : PatientIdEvent
    {
        public PatientHasNotesChangedEvent(string patientId, bool patientHasNotes)
        {
            PatientHasNotes = patientHasNotes;
            PatientId = patientId;
        }

        public bool PatientHasNotes { get; private set; }
    }
}
