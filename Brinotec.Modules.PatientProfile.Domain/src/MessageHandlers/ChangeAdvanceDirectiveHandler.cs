/*
 * Handles a ChangeAdvanceDirective message. It loads the advance-directive record keyed by the
 * patient id, or creates one linked to that patient when none exists. It then applies the new
 * directive values and saves. After the save it raises a PatientUpdatedEvent and replies with the
 * message id and the record's Id.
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

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
	public class ChangeAdvanceDirectiveHandler : IMessageHandler<ChangeAdvanceDirective>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;

		public ChangeAdvanceDirectiveHandler(IDomainRepository repository, IBus bus)
		{
			this.repository = repository;
			this.bus = bus;
		}

		public void Handle(ChangeAdvanceDirective message)
		{
			// The same PatientId string is the key for both the directive record and the patient.
			// Int64.Parse throws on a value that is not a valid 64-bit integer.
			var entity = this.repository.GetById<PatientAdvanceDirective>(Int64.Parse(message.PatientId));
			if (entity == null)
			{
				entity = new PatientAdvanceDirective();
				entity.Patient = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			}
			// An empty or null TypeId leaves the directive type null and no lookup is made.
			EligibilityModifiers typeOfAdvanceDirective = string.IsNullOrEmpty(message.TypeId) ? null : this.repository.GetById<EligibilityModifiers>(Int64.Parse(message.TypeId));  
			entity.ChangeAdvanceDirective(message.AdvanceDirectiveId, message.DateOfEntry, message.Directive, message.Reason,typeOfAdvanceDirective);
			repository.SaveChanges(entity);
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			// If the lookup, the directive change or the save throws, no event is raised and no
			// reply is sent.
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
