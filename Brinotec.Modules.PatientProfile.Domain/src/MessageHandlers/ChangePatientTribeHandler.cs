/*
 * Sets a patient's tribal membership. It loads the acting person, the patient and the optional
 * tribe, then passes them with the blood quantum, tribe quantum and enrollment number to
 * ChangeTribeOfMembership. It then saves, raises PatientUpdatedEvent and replies with the patient
 * id.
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
    public class ChangePatientTribeHandler : IMessageHandler<ChangePatientTribe>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePatientTribeHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePatientTribe message)
        {
            // Without a caller a new Person stands in, so ChangeTribeOfMembership never receives
            // null for the acting person here.
            var changingPerson = new Person();

            if (context.User.HasValue)
            {
                changingPerson = this.repository.GetById<Person>(context.User.Value.ToString());
            }

            //get the patient
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));

            // An empty TribeOfMembershipId passes null as the tribe. This id is used as a string,
            // while PatientId above must parse as long, or a FormatException ends the call before
            // any change.
            var tribe = string.IsNullOrEmpty(message.TribeOfMembershipId) ? null : this.repository.GetById<Tribe>(message.TribeOfMembershipId);

            targetPatient.ChangeTribeOfMembership(changingPerson, message.IndianBloodQuantum,
                tribe, message.TribeQuantum, message.TribalEnrollmentNo);

            this.repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            var responseMessage = new MessageResponse(message.MessageId, targetPatient.Id.ToString(), ResponseType.Success);

            this.bus.Reply(responseMessage);
        }
    }
}
