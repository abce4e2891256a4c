/*
 * Announces that data of the patient with the given id has changed.
 */
namespace Brinotec.Client.Infrastructure.Events
{
    public class PatientDataChangedEvent : PatientIdEvent
    {
        public PatientDataChangedEvent(string patientId)
        {
            PatientId = patientId;
        }
    }
}
