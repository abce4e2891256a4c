/*
 * Handles CancelMovement by handing the cancellation to the visit service, then raising domain
 * events about the changed admission and the patient's inpatient status before replying. A zero
 * result from the service counts as failure: only CancelMovementFailed is raised, and the reply
 * still says Success with no payload.
 */
using System.Globalization;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Signals;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class CancelMovementMessageHandler : IMessageHandler<CancelMovement>
    {
        private readonly IBus bus;
        private readonly IAdtVisitService visitService;

        public CancelMovementMessageHandler(IBus bus, IAdtVisitService visitService)
        {
            this.bus = bus;
            this.visitService = visitService;
        }

        public void Handle(CancelMovement message)
        {
            var inpatientAdmissionId = visitService.CancelMovement(message.PatientId, message.AdmissionDateTime, message.Transaction, message.InpatientAdmissionId);
            if (inpatientAdmissionId == 0)
            {
                DomainEvents.Raise(new CancelMovementFailed());
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
                return;
            }

            // This event takes the admission id from the message, not the one returned by the
            // service. A Cancel transaction maps to AdmittedPatientReverted; any other transaction
            // maps to AdmittedPatientArrived.
            DomainEvents.Raise(new SignalInpatientAdmissionChanged {
                InpatientAdmissionId = message.InpatientAdmissionId,
                WardLocationId = message.WardLocationId,
                Action = (message.Transaction == CancelTransaction.Cancel ? InpatientAdmissionAction.AdmittedPatientReverted : InpatientAdmissionAction.AdmittedPatientArrived)
            });

            DomainEvents.Raise(new UpdatePatientsInpatientStatus()
            {
                PatientId = long.Parse(message.PatientId),
                IsAdmissionCancelled = message.Transaction == CancelTransaction.Cancel
            });

            bus.Reply(new MessageResponse(message.MessageId, inpatientAdmissionId.ToString(CultureInfo.InvariantCulture), ResponseType.Success));
        }
    }
}
