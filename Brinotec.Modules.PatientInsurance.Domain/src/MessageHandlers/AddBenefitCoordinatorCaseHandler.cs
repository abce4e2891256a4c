/*
 * Handles a request to add a benefit coordinator case assignment for a patient and to record the
 * applications sent with it. It loads the patient's case and turns each optional id into an entity
 * or null. It then adds the assignment and saves. For each application, it loads the patient's
 * application and derives a numeric case number from the new assignment's id. It adds the obtained
 * and submitted details and saves. It finally replies with the case id, and the loop reads the
 * assignment returned before it.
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
    public class AddBenefitCoordinatorCaseHandler : IMessageHandler<AddBenefitCoordinatorCase>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;
        public AddBenefitCoordinatorCaseHandler(IDomainRepository repository, IBus bus, IPatientInsurance patientInsurance)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
        }

        public void Handle(AddBenefitCoordinatorCase message)
        {

            // PatientId arrives as a string; long.Parse throws on non-numeric input. The same
            // parsed id keys both BenefitCoordinatorPatient here and ApplicationPatient in the
            // loop below.
            var benefitCoordCase = repository.GetById<BenefitCoordinatorPatient>(long.Parse(message.PatientId)).GetBenefitCoordinatorCase();

        
            // A null or empty id gives a null reference instead of a lookup, so the assignment can
            // be made without that link.
            var assignedTo = (string.IsNullOrEmpty(message.AssignedToId)) ? null : repository.GetById<Person>(message.AssignedToId);
            var assignedBy = (string.IsNullOrEmpty(message.AssignedById)) ? null : repository.GetById<Person>(message.AssignedById);
            var completedBy = (string.IsNullOrEmpty(message.CompletedById)) ? null : repository.GetById<Person>(message.CompletedById);
            var caseType = (string.IsNullOrEmpty(message.CaseTypeId)) ? null : repository.GetById<CaseType>(message.CaseTypeId);
            var status = (string.IsNullOrEmpty(message.StatusId)) ? null : repository.GetById<Status>(message.StatusId);
            var assignedBc = benefitCoordCase.AddAssignedToBenefitCoord(message.CaseWorker, message.CaseReason, assignedBy, assignedTo, completedBy, caseType, status, message.CaseNumber, message.DateAssigned, message.DateCompleted);

            repository.SaveChanges(benefitCoordCase);

            foreach (var application in message.Applications)
            {
                // Looked up again on every pass with the same patient id; GetPatientApplication
                // gives the first application or a new one linked to the patient.
                var patientApplication = repository.GetById<ApplicationPatient>(long.Parse(message.PatientId)).GetPatientApplication();

                var personReceivingApplication = (string.IsNullOrEmpty(application.PersonReceivingApplicationId)) ? null : repository.GetById<Person>(application.PersonReceivingApplicationId);
                var submittedBy = (string.IsNullOrEmpty(application.SubmittedById)) ? null : repository.GetById<Person>(application.SubmittedById);
                var applicationType = (string.IsNullOrEmpty(application.ApplicationTypeId)) ? null : repository.GetById<PatientApplicationType>(application.ApplicationTypeId);
                var applicationSubmittedVia = (string.IsNullOrEmpty(application.ApplicationSubmittedViaId)) ? null : repository.GetById<ApplicationSubmittedVia>(application.ApplicationSubmittedViaId);
                // The part after the last '|' of the assignment id is taken as the case number.
                // For example, "X|Y|12" has its last bar at index 3, which yields "12". With no
                // '|', LastIndexOf gives -1 and the whole id is used.
                var lastIndex = assignedBc.Id.LastIndexOf('|');
                var benCoordCase = assignedBc.Id.Substring(lastIndex + 1);
                // int.Parse throws if that trailing part is not an integer. The value is written
                // back onto the message's application item and passed on below.
                application.BenefitCoordinatorCase = int.Parse(benCoordCase);

                patientApplication.AddDateApplicationObtained(application.DateApplicationObtained, application.PersonReceivingApplicationId, personReceivingApplication, applicationType, submittedBy, patientInsurance, application.DateApplicationSubmitted, application.ReasonForSubmission, applicationSubmittedVia, application.BenefitCoordinatorCase);

                repository.SaveChanges(patientApplication);
            }



            // The reply carries the case's id, not the id of the assignment or of any application.
            var response = new MessageResponse(message.MessageId, benefitCoordCase.Id.ToString(), ResponseType.Ok, null);
            bus.Reply(response);
        }
    }
}
