/*
 * Adds an MSP survey to an existing insured patient. The handler loads the patient, resolves the
 * optional secondary reason and the person who completed the form, calls AddMspSurvey on the
 * patient, saves the patient and replies with the patient's ID.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddMspSurveyHandler : IMessageHandler<AddMspSurvey>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddMspSurveyHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddMspSurvey message)
        {
            // The patient ID is used as given, without the numeric parse that the case application
            // handler applies.
            var insuredPatient = repository.GetById<InsuredPatient>(message.PatientId);
            // An empty or null ID gives a null reason or person rather than a lookup.
            var medicareSecondaryReason = string.IsNullOrEmpty(message.MedicareSecondaryReasonId) ? null : repository.GetById<MedicareSecondaryReason>(message.MedicareSecondaryReasonId);
            var whoCompletedTheForm = string.IsNullOrEmpty(message.WhoCompletedTheFormId) ? null : repository.GetById<Person>(message.WhoCompletedTheFormId);

            // The message ID is handed to the patient along with the survey answers, and the reply
            // below carries the patient's ID, not a separate survey ID.
            insuredPatient.AddMspSurvey(message.MessageId, message.DateSurveyGiven, message.IsMspPatient, medicareSecondaryReason, whoCompletedTheForm, message.SignatureDate);
            repository.SaveChanges(insuredPatient);

            var commandResponse = new MessageResponse(message.MessageId, insuredPatient.Id.ToString(), ResponseType.Success, null);
            bus.Reply(commandResponse);
        }
    }
}
