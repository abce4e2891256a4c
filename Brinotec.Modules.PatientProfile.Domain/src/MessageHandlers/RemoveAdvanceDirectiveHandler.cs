/*
 * Handles a RemoveAdvanceDirective message by loading the patient's advance directive record, or
 * creating one tied to the patient when none exists. It removes the named directive from that
 * record, saves, raises a PatientUpdatedEvent and replies with the record's id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Messages;
using DPatient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class RemoveAdvanceDirectiveHandler :
        IMessageHandler<RemoveAdvanceDirective>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public RemoveAdvanceDirectiveHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(RemoveAdvanceDirective message)
        {
            // The record is fetched with the patient's numeric id as its key; a non-numeric
            // PatientId makes long.Parse throw before anything changes.
            var patientAdvanceDirective = this.repository.GetById<PatientAdvanceDirective>(long.Parse(message.PatientId));

            if (patientAdvanceDirective == null)
            {
                patientAdvanceDirective = new PatientAdvanceDirective();
                patientAdvanceDirective.Patient = this.repository.GetById<DPatient>(long.Parse(message.PatientId));
            }
            patientAdvanceDirective.RemoveAdvanceDirective(message.AdvanceDirectiveId);
            this.repository.SaveChanges(patientAdvanceDirective);
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });
            // The id is read after SaveChanges, so for a newly created record it is whatever value
            // the save left on the entity.
            var response = new MessageResponse(message.MessageId, patientAdvanceDirective.Id.ToString());

            this.bus.Reply(response);
        }
    }
}
