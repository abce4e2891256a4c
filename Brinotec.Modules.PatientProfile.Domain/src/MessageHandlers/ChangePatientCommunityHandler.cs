/*
 * Handles a ChangePatientCommunity message. It resolves the acting person, loads the patient and
 * an optional community, and passes both with the joining date to the patient's
 * ChangePatientCommunity before saving. A PatientUpdatedEvent is raised after the save, then a
 * success reply carrying the message id and patient Id is sent.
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
	public class ChangePatientCommunityHandler : IMessageHandler<ChangePatientCommunity>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;

		public ChangePatientCommunityHandler(IDomainRepository repository, IBus bus, RequestContext context)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
		}

		public void Handle(ChangePatientCommunity message)
		{
			// An empty Person is the acting user when the request context has none.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.ToString());
			}
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			// An empty or null CurrentCommunityId passes a null community to the patient, and no
			// lookup is made.
			Community currentCommunity = string.IsNullOrEmpty(message.CurrentCommunityId) ? null : this.repository.GetById<Community>(Int64.Parse(message.CurrentCommunityId));  
			entity.ChangePatientCommunity(user, currentCommunity, message.CommunityJoiningDate);
			repository.SaveChanges(entity);
			// The event follows SaveChanges, so a save that throws raises no event and sends no
			// reply.
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
