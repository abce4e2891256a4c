/*
 * Updates a patient record flag assignment by id. When found, it applies the new status, review
 * date, narrative and history comments, saves and replies with the assignment id; otherwise it
 * replies with no id. No domain event is raised on either path.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePrfAssignmentMessageHandler : IMessageHandler<ChangePrfAssignment>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public ChangePrfAssignmentMessageHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePrfAssignment message)
        {
            // An id of 0 is treated as absent and skips the lookup.
            var targetPrfAssignment = message.PrfAssignmentId != 0L ? this.repository.GetById<PrfAssignmentEntity>(message.PrfAssignmentId) : null;

            if (targetPrfAssignment != null)
            {
                targetPrfAssignment.UpdatePatientRecordFlagAssignment(message.Status, message.ReviewDate, message.AssignmentNarrative, message.HistoryComments);

                repository.SaveChanges(targetPrfAssignment);

                var responseMessage = new MessageResponse(message.MessageId, targetPrfAssignment.Id.ToString(), ResponseType.Success);

                bus.Reply(responseMessage);

                // Ends the call so that only one reply is sent.
                return;
            }

            //we get here it could not be found
            var responseMsg = new MessageResponse(message.MessageId, null, ResponseType.Success);

            // Reported as Success even though nothing was changed; the null id marks this case.
            this.bus.Reply(responseMsg);
        }
    }
}
