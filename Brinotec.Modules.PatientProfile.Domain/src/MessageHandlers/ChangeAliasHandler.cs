/*
 * Handles a ChangeAlias message. It resolves the acting person, loads the patient and passes the
 * new and old alias to the patient's ChangeAlias. It then saves, raises a PatientUpdatedEvent and
 * replies with success.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
	public class ChangeAliasHandler : IMessageHandler<ChangeAlias>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;

		public ChangeAliasHandler(IDomainRepository repository, IBus bus, RequestContext context)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
		}

		public void Handle(ChangeAlias message)
		{
			// Without a user in the request context, an empty Person stands in as the acting user.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			
			entity.ChangeAlias(user, message.Alias, message.OldAlias);
			repository.SaveChanges(entity);
			// The event is raised only after SaveChanges returns, so a failed save raises no event
			// and sends no reply.
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			// The reply echoes the incoming MessageId and carries the patient's Id.
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
