/*
 * Records a submission for an application that was already obtained. It loads the application by
 * parent id and resolves the optional submitter and submission-method ids. It then resets the
 * application's overall status to the service default and adds the submission details. Finally it
 * saves and replies Ok with the application's id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class SubmitCaseApplicationHandler : IMessageHandler<SubmitCaseApplication>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;
        public SubmitCaseApplicationHandler(IDomainRepository repository, IBus bus, IPatientInsurance patientInsurance)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }

        public void Handle(SubmitCaseApplication message)
        {
            var patientApplication = repository.GetById<ApplicationObtained>(message.ParentId);
           
            // A null or empty id gives null instead of a lookup, and that null is passed on to
            // AddSubmissionDates.
            var submittedBy = (string.IsNullOrEmpty(message.SubmittedById)) ? null : repository.GetById<Person>(message.SubmittedById);
            var applicationSubmittedVia = (string.IsNullOrEmpty(message.ApplicationSubmittedViaId)) ? null : repository.GetById<ApplicationSubmittedVia>(message.ApplicationSubmittedViaId);


          
            // Every submission sets the overall status to DefaultOverallStatus, replacing whatever
            // status the application held before.
            patientApplication.OverallStatusOfApplication = patientInsurance.DefaultOverallStatus();
            // Adding the submission comes after the status reset, and both changes are saved
            // together in the next step.
            patientApplication.AddSubmissionDates(submittedBy, message.DateApplicationSubmitted, applicationSubmittedVia, message.ReasonForSubmission);
          

            repository.SaveChanges(patientApplication);
            var response = new MessageResponse(message.MessageId, patientApplication.Id, ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
