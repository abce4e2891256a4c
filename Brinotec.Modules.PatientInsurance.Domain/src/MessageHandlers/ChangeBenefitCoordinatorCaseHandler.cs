/*
 * Changes a benefit coordinator case. When a case id is present, the handler takes the patient id
 * from the front of the composite ID and loads that patient's cases. It resolves the optional
 * status and completing person, applies the change, saves, and replies Ok with the cases record's
 * id.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeBenefitCoordinatorCaseHandler : IMessageHandler<ChangeBenefitCoordinatorCase>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeBenefitCoordinatorCaseHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeBenefitCoordinatorCase message)
        {
            // With a null CaseId nothing is loaded or saved and no reply is sent.
            if (message.CaseId != null)
            {
                // The patient id is the text before the first "||", so "15||7" gives 15. An ID
                // without "||" makes IndexOf return -1, and Remove then throws.
                var patientIdStr = message.ID.Remove(message.ID.IndexOf("||"));
                var patientId = long.Parse(patientIdStr);
                var caseAccessor = repository.GetById<BenefitCoordinatorCases>(patientId);
                var statusCase = string.IsNullOrEmpty(message.StatusId) ? null : repository.GetById<Status>(message.StatusId);
                var completedBy = string.IsNullOrEmpty(message.CompletedById) ? null : repository.GetById<Person>(message.CompletedById);
                caseAccessor.ChangeAssignedToBenefitCoord(message.ID, message.CaseWorker, statusCase, completedBy, message.DateCompleted, message.CaseReason, message.CaseNumber);
                repository.SaveChanges(caseAccessor);
                var response = new MessageResponse(message.MessageId, caseAccessor.Id.ToString(), ResponseType.Ok);
                bus.Reply(response);
            }
        }
    }
}
