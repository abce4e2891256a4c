/*
 * Updates an existing ward transfer on an admission. Numeric ids of 0 and empty string ids mean
 * none: their lookups are skipped and null is passed. The admission's UpdateWardTransfer decides
 * whether anything changes. On true, the handler sets the patient context on the unit of work,
 * saves the admission, and replies with the message's TransferId. On false, or when no admission
 * is loaded, it replies Success with a null result and saves nothing.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Service;
using IUnitOfWork = Brinotec.Infrastructure.Core.IUnitOfWork;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class UpdateWardTransferMessageHandler : IMessageHandler<Messages.UpdateWardTransfer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IADTService service;
        private readonly IPatientContextService patientContextService;
        private readonly IUnitOfWork unitOfWork;

        public UpdateWardTransferMessageHandler(IDomainRepository repository, IBus bus, RequestContext context, IADTService service, IPatientContextService patientContextService, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
            this.patientContextService = patientContextService;
            this.unitOfWork = unitOfWork;          
        }

        public void Handle(Messages.UpdateWardTransfer message)
        {    
            // An AdmissionId of 0 gives a null admission, and the condition below then
            // short-circuits without calling UpdateWardTransfer.
            var admissionEntity = message.AdmissionId == 0 ? null : repository.GetById<PatientAdmissionEntity>(message.AdmissionId);
            var ward = message.WardId == 0 ? null : repository.GetById<Ward>(message.WardId);
            var roomBed = message.RoomBedId == 0 ? null : repository.GetById<RoomBed>(message.RoomBedId);
            var treatingSpecialty = string.IsNullOrEmpty(message.FacilityTreatingSpecialtyId) ? null : repository.GetById<FacilityTreatingSpecialty>(message.FacilityTreatingSpecialtyId);
            var attendingPhysician = string.IsNullOrEmpty(message.AttendingPhysicianId) ? null : repository.GetById<Person>(message.AttendingPhysicianId);
            Person user = context.User.HasValue ? repository.GetById<Person>(context.User.Value.ToString()) : null;

            if (admissionEntity != null && admissionEntity.UpdateWardTransfer(service, message.TransferId, message.TransferDateTime, ward, roomBed, treatingSpecialty, attendingPhysician,user))
            {
                // The patient context is set on the injected unit of work, using the admission's
                // patient id as a string, before SaveChanges is called.
                patientContextService.SetPatientContext(unitOfWork, admissionEntity.Patient.Id.ToString());
                repository.SaveChanges(admissionEntity);               
                bus.Reply(new MessageResponse(message.MessageId,message.TransferId.ToString(), ResponseType.Success, null));                
            }
            else
            {
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success, null));
            }
        }
    }
}
