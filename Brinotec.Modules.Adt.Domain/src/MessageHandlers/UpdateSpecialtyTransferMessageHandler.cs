/*
 * Handles UpdateSpecialtyTransfer by loading the admission, attending physician, treating
 * specialty and acting user, then asking the admission to update the named specialty transfer.
 * When that returns true, the patient context for the admission's patient is set on the unit of
 * work, the admission is saved and the transfer id is echoed back. Otherwise nothing is saved and
 * the reply is Success with null.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Infrastructure.Service;
using IUnitOfWork = Brinotec.Infrastructure.Core.IUnitOfWork;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class UpdateSpecialtyTransferMessageHandler: IMessageHandler<UpdateSpecialtyTransfer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IADTService service;
        private readonly IPatientContextService patientContextService;
        private readonly IUnitOfWork unitOfWork;

        public UpdateSpecialtyTransferMessageHandler(IDomainRepository repository, IBus bus, RequestContext context,
            IADTService service, IPatientContextService patientContextService, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
            this.patientContextService = patientContextService;
            this.unitOfWork = unitOfWork;
        }

        public void Handle(UpdateSpecialtyTransfer message)
        {
            // An AdmissionId of 0 skips the lookup. An empty AttendingPhysicianId or
            // FacilityTreatingSpecialtyId passes null into UpdateSpecialtyTransfer, and a request
            // with no user passes null personnel.
            var patientAdmission = message.AdmissionId != 0 ? repository.GetById<PatientAdmissionEntity>(message.AdmissionId) : null;
            var provider = string.IsNullOrEmpty(message.AttendingPhysicianId) ? null : repository.GetById<Person>(message.AttendingPhysicianId);
            var specialty = string.IsNullOrEmpty(message.FacilityTreatingSpecialtyId) ? null : repository.GetById<FacilityTreatingSpecialty>(message.FacilityTreatingSpecialtyId);
            var personnel = context.User.HasValue ? repository.GetById<Person>(context.User.Value.ToString()) : null;


            if (patientAdmission != null)
            {
                var result = patientAdmission.UpdateSpecialtyTransfer(message.TransferId, message.TransferDateTime, specialty, provider, personnel);

                if (result)
                {
                    // The context is set before SaveChanges, so the save runs with this patient's
                    // context already on the same unit of work; the patient id is passed as a
                    // string.
                    patientContextService.SetPatientContext(unitOfWork, patientAdmission.Patient.Id.ToString());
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
