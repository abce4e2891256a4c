/*
 * Handles UpdateProviderTransfer by loading the admission, the new attending physician and the
 * acting user, then asking the admission to update the named provider-change transfer. The
 * admission is saved only when UpdateProviderChangeTransfer returns true, and the reply then
 * echoes the transfer id. A missing admission or a false result saves nothing and replies Success
 * with a null payload.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class UpdateProviderTransferMessageHandler: IMessageHandler<UpdateProviderTransfer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IAdtVisitService service;

        public UpdateProviderTransferMessageHandler(IDomainRepository repository, IBus bus, RequestContext context, IAdtVisitService service)
        {
            this.repository = repository;
            this.bus = bus; this.context = context;
            this.service = service;
        }

        public void Handle(UpdateProviderTransfer message)
        {
            var patientAdmission = message.AdmissionId != 0 ? repository.GetById<PatientAdmissionEntity>(message.AdmissionId) : null;
            // An empty AttendingPhysicianId passes null as the provider. Whitespace is not treated
            // as empty here, unlike the IsNullOrWhiteSpace checks in other handlers.
            var provider = string.IsNullOrEmpty(message.AttendingPhysicianId) ? null : repository.GetById<Person>(message.AttendingPhysicianId);
            // With no current user in the request context, personnel is null and the update gets
            // no acting person.
            var personnel = context.User.HasValue ? repository.GetById<Person>(context.User.Value.ToString()) : null;


            if (patientAdmission != null)
            {
                var result = patientAdmission.UpdateProviderChangeTransfer(message.TransferId, message.TransferDateTime, provider, personnel);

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
