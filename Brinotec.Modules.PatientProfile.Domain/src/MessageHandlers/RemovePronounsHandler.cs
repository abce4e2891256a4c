/*
 * Handles a RemovePronouns message by loading the patient and a Pronouns record. Both, together
 * with the acting person and PronounOther, are passed to the patient's UpdatePronouns. The patient
 * is then saved, a PatientUpdatedEvent is raised after the save and a success reply is sent.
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
	public class RemovePronounsHandler : IMessageHandler<RemovePronouns>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;
		private readonly IPatientProfileService patientProfileService;

		public RemovePronounsHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
			this.patientProfileService = patientProfileService;
		}

		public void Handle(RemovePronouns message)
		{
			// An empty Person is the acting user when the request context has none.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			// PronounsText is used directly as the key for the Pronouns lookup, and the record
			// returned is passed on as is.
			var pronounsType = this.repository.GetById<Pronouns>(message.PronounsText);
			 entity.UpdatePronouns(user, pronounsType,message.PronounOther);
			repository.SaveChanges(entity);
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			// The reply echoes MessageId and carries the patient's Id. If any step above throws,
			// no event is raised and no reply is sent.
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
