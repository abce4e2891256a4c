/*
 * Forwards each PatientMovementAdded event to IAdtVisitService.AddMovement. It passes the patient
 * id, movement type, movement id and specialty movement id straight from the event, with no
 * checks, so null ids reach the service as they are.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Services;

namespace Brinotec.Modules.Adt.Domain.Event_Handlers
{
    public class PatientMovementAddedEventHandler : IEventHandler<PatientMovementAdded>
    {
        private readonly IAdtVisitService service;
        private readonly IBus bus;

        public PatientMovementAddedEventHandler(IAdtVisitService service, IBus bus)
        {
            this.service = service;
            this.bus = bus;
        }

        public void Handle(PatientMovementAdded args)
        {
            service.AddMovement(args.PatientId, args.PatientMovementType, args.PatientMovementId, args.PatientSpecialtyMovementId);
        }
    }
}
