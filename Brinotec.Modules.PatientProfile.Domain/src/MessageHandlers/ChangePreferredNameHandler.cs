/*
 * Handles a ChangePreferredName message by loading the patient and letting the Patient entity
 * record the new preferred name against the acting user. It then saves through the repository,
 * raises a PatientUpdatedEvent and replies with the patient's id. No service call is made here;
 * the change goes through the domain entity.
 */
namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{

    using Common.Messages;
    using Common.Models;
    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;
    using Messages;
    using Services;
    using Domain;
    using Patient = Domain.Patient;
    using Events;
    using Models;

    public class ChangePreferredNameHandler : IMessageHandler<ChangePreferredName>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly IPatientProfileService patientProfileService;

        public ChangePreferredNameHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(ChangePreferredName message)
        {
            var user = new Person();
            if (this.context.User.HasValue)
            {
                user = this.repository.GetById<Person>(this.context.User.Value.ToString());
            }

            // long.Parse throws on a non-numeric or out-of-range PatientId, and the exception
            // leaves the handler before anything is saved or replied.
            var patient = this.repository.GetById<Patient>(long.Parse(message.PatientId));

            patient.UpdatePreferredName(user, message.PreferredNameText);
            this.repository.SaveChanges(patient);
            // Raised only after SaveChanges returns, so a failed save sends neither the event nor
            // a reply.
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            var response = new MessageResponse(message.MessageId, patient.Id.ToString());

            this.bus.Reply(response);
        }
    }



}
