/*
 * Removes a patient from a resource waiting list, recording an optional resolution reason and the
 * current user, then stores the message's comments on the removed entry. The waiting-list key is
 * taken from the front of the compound WaitListItemId, while the full id is passed on to
 * RemoveFromWaitingList. The reply carries the removed entry's id, or null when nothing was
 * removed.
 */
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Repository;
using System;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Common.Models;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class RemovePatientFromWaitingListHandler: IMessageHandler<RemovePatientFromWaitingList>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly RequestContext _context;
       

        public RemovePatientFromWaitingListHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            _repository = repository;
            _bus = bus;
            _context = context;
        }

        public void Handle(RemovePatientFromWaitingList message)
        {
            WaitingListReason reason = string.IsNullOrEmpty(message.ResolutionId) ? null :_repository.GetById<WaitingListReason>(message.ResolutionId);
            // WaitListItemId must contain "||"; the text before it is parsed as the key, so
            // "42||7" loads waiting list 42.
            Domain.ResourceWaitingList entity = string.IsNullOrEmpty(message.WaitListItemId) ? null : _repository.GetById<Domain.ResourceWaitingList>(
                long.Parse(message.WaitListItemId.Remove(message.WaitListItemId.IndexOf("||"))));
            Person person = _context.User != null ? _repository.GetById<Person>(_context.User.ToString()) : null;

            // When entity is null, including when the item id is empty, the handler returns
            // without sending any reply.
            if (entity == null)

            return;

            Domain.PatientOnWaitingList patient = entity.RemoveFromWaitingList(message.WaitListItemId, reason, person);

            if (patient != null)
            {
                _repository.SaveChanges(entity);

                patient.Comments = message.Comments;

                _repository.SaveChanges(entity);

                _bus.Reply(new MessageResponse(message.MessageId, patient.Id));
            }

            else
            {

                _bus.Reply(new MessageResponse(message.MessageId, null));

            }
        } 
    }
}
