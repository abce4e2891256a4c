/*
 * Composite event message that carries only a patient identifier string.
 */
using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.PatientInsurance.Events
{
    public class PatientInsuranceCategorySequenceChangedEvent : ICompositeEvent
    {
        public string PatientId { get; set; }
    }
}
