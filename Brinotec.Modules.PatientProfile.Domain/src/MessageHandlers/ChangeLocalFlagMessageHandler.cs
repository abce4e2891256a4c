/*
 * Edits a stored local flag's status, review and notification periods and description, passes
 * along the reason for the edit, and replies on the bus. When LocalFlagId is zero or names no
 * stored flag, nothing is changed and the reply is still a success, but with a null entity id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeLocalFlagMessageHandler : IMessageHandler<ChangeLocalFlag>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeLocalFlagMessageHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeLocalFlag message)
        {
            // A LocalFlagId of zero counts as no flag and skips the repository lookup entirely.
            PrfLocalFlagEntity entity = message.LocalFlagId == 0 ? null : repository.GetById<PrfLocalFlagEntity>(message.LocalFlagId);
            if (entity != null)
            {
                entity.ChangeLocalFlagHistory(message.Status, message.ReviewFrequencyDays, message.NotificationDays, message.Description, message.ReasonForEdit);
                repository.SaveChanges(entity);
                bus.Reply(new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success));
            }
            else
            {
                // The caller can tell this case apart only by the null entity id, because the
                // response type is still Success.
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
            }

        }
    }
}
