/*
 * Records when a case application was obtained for a patient, in reply to an AddCaseApplication
 * message. The handler loads the patient's application aggregate by a numeric patient ID and
 * resolves each optional reference by its ID. It passes them, together with the insurance service,
 * to the aggregate's AddDateApplicationObtained, then saves the aggregate and replies with its ID.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Infrastructure.Repository;
using Brinotec.Common.Messages;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddCaseApplicationHandler : IMessageHandler<AddCaseApplication>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;

        public AddCaseApplicationHandler(IDomainRepository repository, IBus bus, IPatientInsurance patientInsurance)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }

        public void Handle(AddCaseApplication message)
        {
            // PatientId must parse as a long; a null or non-numeric value makes long.Parse throw
            // before anything is read or saved.
            var patientApplication = repository.GetById<ApplicationPatient>(long.Parse(message.PatientId)).GetPatientApplication();

            // Each optional reference is looked up only when its ID is non-empty, so an empty ID
            // hands null to the domain method instead of attempting a lookup.
            var personReceivingApplication = string.IsNullOrEmpty(message.PersonReceivingApplicationId) ? null : repository.GetById<Common.Models.Person>(message.PersonReceivingApplicationId);
            var submittedBy = string.IsNullOrEmpty(message.SubmittedById) ? null : repository.GetById<Common.Models.Person>(message.SubmittedById);
            var applicationType = string.IsNullOrEmpty(message.ApplicationTypeId) ? null : repository.GetById<Models.PatientApplicationType>(message.ApplicationTypeId);
            var applicationSubmittedVia = string.IsNullOrEmpty(message.ApplicationSubmittedViaId) ? null : repository.GetById<Models.ApplicationSubmittedVia>(message.ApplicationSubmittedViaId);

            // The receiver's raw ID goes in alongside the resolved person, and the insurance
            // service is handed to the aggregate for it to use.
            patientApplication.AddDateApplicationObtained(message.DateApplicationObtained, message.PersonReceivingApplicationId, personReceivingApplication, applicationType, submittedBy, patientInsurance, message.DateApplicationSubmitted, message.ReasonForSubmission, applicationSubmittedVia, message.BenefitCoordinatorCase);
            repository.SaveChanges(patientApplication);

            // The reply is built after SaveChanges, so the ID it carries is read from the saved
            // application.
            var response = new MessageResponse(message.MessageId, patientApplication.Id.ToString(), ResponseType.Success, null);
            bus.Reply(response);
        }
    }
}
