/*
 * Records restricted-health-information settings on a patient. It loads the acting person, the
 * patient, the person who entered the record and the RHI status. It passes them with the approving
 * official and approval date to ChangeRestrictedHealthInformation, then saves, raises
 * PatientUpdatedEvent and replies with the patient id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeRestrictedHealthInformationHandler : IMessageHandler<ChangeRestrictedHealthInformation>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangeRestrictedHealthInformationHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangeRestrictedHealthInformation message)
        {
            // Get the person changing patient
            var namePerson = new Person();

            // namePerson is the caller, or a new Person when there is none; it is separate from
            // enteredBy below.
            if (context.User.HasValue)
            {
                namePerson = this.repository.GetById<Person>(context.User.Value.ToString());
            }

            // Get the patient
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));

            // EnteredById names a Person given in the message and may differ from the caller; an
            // empty id, like an empty StatusId, passes null.
            var enteredBy = string.IsNullOrEmpty(message.EnteredById) ? null : this.repository.GetById<Person>(message.EnteredById);
            var status = string.IsNullOrEmpty(message.StatusId) ? null : this.repository.GetById<RhiStatus>(message.StatusId);

            targetPatient.ChangeRestrictedHealthInformation(namePerson, message.Rhi, status, message.ApprovingOfficial,
                message.ApprovedDate, enteredBy);

            this.repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            // Sent only after the save, so a failure while saving sends no reply.
            var responseMessage = new MessageResponse(message.MessageId, targetPatient.Id.ToString(), ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }
}
