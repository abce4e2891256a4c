/*
 * Handles a ChangePatientVeteranInformation message. It resolves the acting person and the two
 * optional reference records for Vietnam service and branch of service, then loads the patient.
 * All veteran fields go to the patient's ChangeVeteranServiceInfo, after which the patient is
 * saved, a PatientUpdatedEvent is raised and a success reply is sent.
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
	public class ChangeVeteranInformationHandler : IMessageHandler<ChangePatientVeteranInformation>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;

		public ChangeVeteranInformationHandler(IDomainRepository repository, IBus bus, RequestContext context)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
		}

		public void Handle(ChangePatientVeteranInformation message)
		{
			// An empty Person stands in for the acting user when the context has none.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.ToString());
			}
			// Both reference lookups use the string ids as given. An empty or null id yields null
			// instead of a lookup.
			VietnamServiceIndicated vietnamServiceIndicated = string.IsNullOrEmpty(message.VietnamServiceIndicatedId) ? null : this.repository.GetById<VietnamServiceIndicated>(message.VietnamServiceIndicatedId);
			BranchOfService serviceBranch = string.IsNullOrEmpty(message.ServiceBranchId) ? null : this.repository.GetById<BranchOfService>(message.ServiceBranchId);  
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			// Flags, claim number, dates and VA card details pass through from the message
			// unchanged; only the two reference records are resolved here.
			entity.ChangeVeteranServiceInfo(user, message.IsVeteran, message.ClaimNumber, message.ServiceConnected, vietnamServiceIndicated, serviceBranch, message.ServiceEntryDate, message.ServiceSeparationDate, message.DescriptionOfVaDisability, message.ValidVaCard, message.DateVaCardCopyObtained);
			repository.SaveChanges(entity);
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			// The reply carries the incoming MessageId and the patient's Id, and is sent only
			// after the save and the event succeed.
			var reply = new Common.Messages.MessageResponse(message.MessageId, entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
