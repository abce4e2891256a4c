/*
 * Handles UpdateSwitchBedTransfer by loading the admission, the target room bed and the acting
 * user, then asking the admission to update the named switch-bed transfer, with the ADT service
 * handed to the entity for that update. A true result saves the admission and echoes the transfer
 * id. A missing admission or a false result saves nothing and replies Success with null.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class UpdateSwitchBedTransferMessageHandler: IMessageHandler<UpdateSwitchBedTransfer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IADTService service;

        public UpdateSwitchBedTransferMessageHandler(IDomainRepository repository, IBus bus, RequestContext context, IADTService service)
        {
            this.repository = repository;
            this.bus = bus;this.context = context;
            this.service = service;
        }

        public void Handle(UpdateSwitchBedTransfer message)
        {
            var patientAdmission = message.AdmissionId != 0 ? repository.GetById<PatientAdmissionEntity>(message.AdmissionId) : null;
            // A RoomBedId of 0 skips the lookup and passes null as the bed.
            var roomBed = message.RoomBedId != 0 ? repository.GetById<RoomBed>(message.RoomBedId) : null;
            // With no current user in the request context, personnel is null.
            var personnel = context.User.HasValue ? repository.GetById<Person>(context.User.Value.ToString()) : null;

            if (patientAdmission != null)
            {
                var result = patientAdmission.UpdateSwitchBedTransfer(service, message.TransferId, message.TransferDateTime, roomBed, personnel);

                // Only a true result is followed by SaveChanges, so a rejected update is never
                // saved by this handler.
                if (result)
                {
                    repository.SaveChanges(patientAdmission);
                    bus.Reply(new MessageResponse(message.MessageId, message.TransferId.ToString(), ResponseType.Success));
                }
                else
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
        }
    }
}
