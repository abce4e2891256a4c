/*
 * Handles ChangeDischargeMovement by loading the admission, the discharge movement type, the
 * acting user as a Person and an optional transfer facility, then asking the admission to update
 * the given discharge. On success the reply carries the id of the matching entry in the
 * admission's PatientTransfers. A missing admission or a false result from UpdateDischarge falls
 * through to a single Error reply with no message id.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ChangeDischargeMovementHandler : IMessageHandler<ChangeDischargeMovement>
    {
        private readonly IDomainRepository repository;
        private readonly RequestContext requestContext;
        private readonly IBus bus;

        public ChangeDischargeMovementHandler(IDomainRepository repository, RequestContext requestContext, IBus bus)
        {
            this.repository = repository;
            this.requestContext = requestContext;
            this.bus = bus;
        }

        public void Handle(ChangeDischargeMovement message)
        {
            //verify patient & admission
            var admission = repository.GetById<PatientAdmissionEntity>(message.AdmissionId);

            var dischargeType = repository.GetById<FacilityMovementType>(message.FacilityMovementTypeId);

            var personnel = repository.GetById<Person>(requestContext.User.ToString());

            // A TransferFacilityId of 0 passes null, meaning no transfer facility.
            var transferPatientFacility = message.TransferFacilityId != 0 ? repository.LoadById<TransferFacility>(message.TransferFacilityId) : null;

            if (admission != null)
            {
                var result = admission.UpdateDischarge(message.DischargeId, message.DischargeDateTime, dischargeType, personnel,transferPatientFacility);
                // The admission is saved even when UpdateDischarge returns false; the caller then
                // gets the Error reply after that save.
                repository.SaveChanges(admission);

                if (result)
                {
                    // The id is read back from the admission's transfers for the DischargeId given
                    // in the message.
                    bus.Reply(new MessageResponse(message.MessageId, admission.PatientTransfers.FirstOrDefault(x => x.Id == message.DischargeId ).Id.ToString(), ResponseType.Success));
                    return;
                }
            }

            bus.Reply(new MessageResponse(null, null, ResponseType.Error));
        }

    }

}
