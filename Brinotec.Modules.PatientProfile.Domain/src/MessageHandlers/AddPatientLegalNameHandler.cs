/*
 * Handles an AddPatientLegalName message. It resolves the acting person, the patient and an
 * optional proof record. It then builds one legal-name string from the name parts and records that
 * string both as a legal name and as an alias on the patient. The patient is saved, a
 * PatientUpdatedEvent is raised for it, and a success reply is sent on the bus.
 */
using System;
using System.Linq;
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
	public class AddPatientLegalNameHandler : IMessageHandler<AddPatientLegalName>
	{
		private readonly IDomainRepository repository;
		private readonly IBus bus;
		private readonly RequestContext context;

		public AddPatientLegalNameHandler(IDomainRepository repository, IBus bus, RequestContext context)
		{
			this.repository = repository;
			this.bus = bus;
			this.context = context;
		}

		public void Handle(AddPatientLegalName message)
		{
			// When the request context has no user, an empty Person is used, so the domain calls
			// below still receive a Person.
			var user = new Person();
			if (context.User != null)
			{
				user = this.repository.GetById<Person>(context.User.Value.ToString());
			}
			var entity = this.repository.GetById<Domain.Patient>(Int64.Parse(message.PatientId));
			Person personProofProvided = this.repository.GetById<Person>(context.User.ToString());
			// A ProofProvidedId of 0 means no proof record, and null is passed on to AddLegalName.
			EligibilityModifiers proofProvided = ((message.ProofProvidedId != 0) ? this.repository.GetById<EligibilityModifiers>(message.ProofProvidedId) : null);
			// Parts are joined as the last name plus a comma, then the first name, then the middle
			// initial and suffix, each after a space; empty parts are skipped. For example, Doe,
			// Jane, Q and Jr give "Doe,Jane Q Jr", while Doe alone gives "Doe,".
			string legalName = "";
			legalName += string.IsNullOrEmpty(message.LastName) ? "" : message.LastName + ",";
			legalName += string.IsNullOrEmpty(message.FirstName) ? "" : message.FirstName;
			legalName += string.IsNullOrEmpty(message.Mi) ? "" : " " + message.Mi;
			legalName += string.IsNullOrEmpty(message.SuffixId) ? "" : " " + message.SuffixId;
			entity.AddLegalName(user, legalName, message.DocumentNumber, proofProvided, message.DateChanged, personProofProvided);
			entity.AddAlias(user, legalName);
			repository.SaveChanges(entity);
			DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
			
			// The reply's first field is the Id of the last entry in LegalNames, read after
			// SaveChanges; its second field is the patient's Id.
			var reply = new Common.Messages.MessageResponse(entity.LegalNames.LastOrDefault().Id.ToString(), entity.Id.ToString(), Common.Messages.ResponseType.Success);
			bus.Reply(reply);
		}
	}
}
