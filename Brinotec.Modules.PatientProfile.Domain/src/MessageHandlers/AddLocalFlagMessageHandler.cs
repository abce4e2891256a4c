/*
 * Handles AddLocalFlag by creating a local patient record flag with its name, status, optional
 * type, review frequency, notification days and description. It saves the flag, raises
 * LocalFlagAdded with the new Id and replies with that Id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    /// <summary>
    /// Handler for the AddLocalFlag message.
    /// </summary>
    public class AddLocalFlagMessageHandler : IMessageHandler<AddLocalFlag>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public AddLocalFlagMessageHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddLocalFlag message)
        {
            // IsNullOrWhiteSpace means a blank TypeId such as "  " also yields no type, whereas
            // the other handlers here treat only null or empty as absent.
            var type = !string.IsNullOrWhiteSpace(message.TypeId) ? repository.GetById<PrfType>(message.TypeId) : null;
            var localFlagEntity = new PrfLocalFlagEntity();
            localFlagEntity.AddLocalFlag(message.Name, message.Status, type, message.ReviewFrequencyDays, message.NotificationDays, message.Description);

            repository.SaveChanges(localFlagEntity);

            // The event is raised after SaveChanges, so it carries the flag's Id as read after
            // saving, and a failing save raises no event.
            DomainEvents.Raise(new LocalFlagAdded() { LocalFlagId = localFlagEntity.Id });

            var reply = new MessageResponse(message.MessageId, localFlagEntity.Id.ToString());
            bus.Reply(reply);
        }

    }
}
