using Brinotec.Client.Infrastructure.Events;

namespace Brinotec.Modules.Scheduling.Events
{
    /// <summary>
    /// A clinic's configuration was saved.
    /// </summary>
    public class ClinicConfigurationChangedEvent : ICompositeEvent
    {
        public string ClinicId { get; set; }
    }
}
