using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// A letter of the given type (N, P, C or A) was saved for a clinic.
    /// </summary>
    public class ClinicLetterChangedEvent : ICompositeEvent
    {
        public string ClinicId { get; set; }

        public string LetterType { get; set; }

        public string LetterId { get; set; }
    }
}
