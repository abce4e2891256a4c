/*
 * Handles a RemovePreferredName message by loading the patient and passing the message's
 * PreferredNameText, along with the acting person, to the patient's UpdatePreferredName. The
 * patient is saved and a PatientUpdatedEvent is raised after the save. A success reply with the
 * message id and patient Id is then sent.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Services;


namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
	public class RemovePreferredNameHandler : IMessageHandler<RemovePreferredName>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;
		private readonly IPatientProfileService patientProfileService;

		public RemovePreferredNameHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
			this.patientProfileService = patientProfileService;
		}

		public void Handle(RemovePreferredName message)
		{
			// An empty Person stands in for the acting user when the request has none.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			// Int64.Parse throws on a PatientId that is not a valid 64-bit integer, and then
			// nothing is saved, raised or replied.
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			
			 // The message's text goes through UpdatePreferredName as given, so the patient entity
			 // decides what is stored.
			 entity.UpdatePreferredName(user, message.PreferredNameText);
			
			repository.SaveChanges(entity);
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

			// The reply echoes MessageId and carries the patient's Id.
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
