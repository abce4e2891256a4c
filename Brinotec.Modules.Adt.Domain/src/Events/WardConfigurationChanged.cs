using Brinotec.Infrastructure.Events;

namespace Brinotec.Modules.Adt.Domain.Events
{

    /// <summary>
    /// Domain event naming, by string id, a ward whose configuration changed.
    /// </summary>
    public class WardConfigurationChanged : IDomainEvent
    {
        public string WardId { get; set; }
    }

}
