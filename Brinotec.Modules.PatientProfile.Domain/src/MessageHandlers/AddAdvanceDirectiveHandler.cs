/*
 * Handles an AddAdvanceDirective message by finding the patient's advance-directive record, or
 * starting one linked to the patient, adding the new entry with an optional legal situation,
 * saving it, raising PatientUpdatedEvent and replying with the record's Id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class AddAdvanceDirectiveHandler : IMessageHandler<AddAdvanceDirective>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddAdvanceDirectiveHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddAdvanceDirective message)
        {
            // The directive record is fetched by the parsed patient id, and a new one is built
            // around the patient only when that lookup yields null. A non-numeric PatientId makes
            // long.Parse throw before anything is saved.
            var advanceDirective = repository.GetById<PatientAdvanceDirective>(long.Parse(message.PatientId)) ??
                                   new PatientAdvanceDirective() { Patient = repository.GetById<Domain.Patient>(long.Parse(message.PatientId)) };
            
            // An empty TypeId means no legal situation is attached.
            var legalSituation = string.IsNullOrEmpty(message.TypeId)  ? null : repository.GetById<EligibilityModifiers>(long.Parse(message.TypeId));

            advanceDirective.AddAdvanceDirective(message.DateOfEntry, message.Directive, message.Reason , legalSituation);

            repository.SaveChanges(advanceDirective);

            DomainEvents.Raise(new PatientUpdatedEvent() { PatientId = message.PatientId });

            var reply = new MessageResponse(message.MessageId, advanceDirective.Id.ToString());
            bus.Reply(reply);
        }
    }
}
