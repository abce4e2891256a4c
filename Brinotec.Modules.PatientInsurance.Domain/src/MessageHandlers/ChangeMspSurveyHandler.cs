/*
 * Handles ChangeMspSurvey. It loads the insured patient, resolves the optional Medicare secondary
 * reason and the person who completed the form, and parses the survey id. The patient then updates
 * that survey, is saved, and the handler replies Ok with the patient's id.
 */
#region

using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using System;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeMspSurveyHandler :
        IMessageHandler<ChangeMspSurvey>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeMspSurveyHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeMspSurvey message)
        {
            var patient = repository.GetById<InsuredPatient>(message.PatientId);
            // Both lookups yield null for an empty or absent id without querying the repository.
            var medicareSecondaryReason = string.IsNullOrEmpty(message.MedicareSecondaryReasonId) ? null : repository.GetById<Modules.PatientInsurance.Models.MedicareSecondaryReason>(message.MedicareSecondaryReasonId);
            var whoCompletedTheForm = string.IsNullOrEmpty(message.WhoCompletedTheFormId) ? null : repository.GetById<Common.Models.Person>(message.WhoCompletedTheFormId);

            long surveyId = 0;
            // SurveyId must be a valid long; text such as "abc" or an empty string throws
            // ArgumentException before the patient is changed or saved.
            if(!long.TryParse(message.SurveyId, out surveyId)){
                throw new ArgumentException();
            }
            // The message id is passed along with the survey data into ChangeMspSurvey.
            patient.ChangeMspSurvey(message.MessageId, surveyId, message.DateSurveyGiven, message.IsMspPatient, medicareSecondaryReason, whoCompletedTheForm, message.SignatureDate);
            repository.SaveChanges(patient);

            var response = new MessageResponse(message.MessageId, patient.Id.ToString(), ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
