/*
 * Builds a new ward from a CreateWard message as three entities: a hospital location, a ward
 * definition, and a ward location created with both. The division, nursing service and
 * seriously-ill lookups run first, then the name check. A taken name raises WardNameTaken and
 * returns with nothing saved and no reply. Room beds that load are attached, one save of the ward
 * location follows, and the reply carries its id.
 */
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class CreateWardHandler : IMessageHandler<Messages.CreateWard>
    {
        private readonly RequestContext context;
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IWardService wardService;

        public CreateWardHandler(IDomainRepository repository, IBus bus, RequestContext requestContext, IWardService wardService)
        {
            context = requestContext;
            this.bus = bus;
            this.repository = repository;
            this.wardService = wardService;
        }

        public void Handle(Messages.CreateWard message)
        {
            var wardLocation = new WardLocationEntity();
            var hospitalLocation = new HospitalLocationEntity();
            var wardDefinition = new WardDefinitionEntity();

            // Each optional id that is null skips its lookup and passes null on. Only null is
            // tested, so an empty string still goes to GetById.
            var medicalCenter = ((message.DivisionId) == null) ? null : this.repository.GetById<MedicalCenterDivision>(message.DivisionId);
            var nursingService = (message.NServId == null) ? null : this.repository.GetById<WardLocationNursingService>(message.NServId);
            var seriouslyIll = (message.SeriouslyIllId == null) ? null : this.repository.GetById<SeriouslyIll>(message.SeriouslyIllId);

            // The lookups above have already run by this point, even when the name turns out to be
            // taken.
            if (wardService.IsWardNameTaken(message.Name))
            {
                DomainEvents.Raise<WardNameTaken>(new WardNameTaken());
                return;
            }

            // The abbreviation goes to both the hospital location and the ward definition. The
            // name goes to both the hospital location and the ward location.
            hospitalLocation.CreateWard(message.Name, message.Abbreviation, medicalCenter);
            wardDefinition.CreateWardDefinition(message.Abbreviation, message.IcuScuWard, message.ProgressiveCareUnit, message.NumberOfAdultMedicalBeds, message.NumberOfPediatricMedicalBeds, 
                                                message.NumberOfObstetricBeds, message.NumberOfTuberculosisBeds, message.NumberOfSubstanceAbuseBeds, message.NumberOfMentalHealthBeds, 
                                                message.NumberOfIcuScuBeds, message.NumberOfPcuBeds, message.NumberOfAdultSurgicalBeds, message.NumberOfPediatricSurgicalBeds, message.NumberOfNewbordBeds);
            // The ward location receives the hospital location and ward definition. Only the ward
            // location is passed to SaveChanges below.
            wardLocation.CreateWardLocation(message.Name, medicalCenter, nursingService, seriouslyIll, message.PrintOrder, hospitalLocation, wardDefinition);

            foreach (var roomId in message.RoomBedList)
            {
                var room = this.repository.GetById<RoomBed>(roomId);
               
                // Room bed ids that load as null are skipped without an event or error.
                if (room != null)
                {
                    wardLocation.AddRoomBed(room);
                }
            }
            this.repository.SaveChanges(wardLocation);

            bus.Reply(new MessageResponse(message.MessageId, wardLocation.Id.ToString(), ResponseType.Success, null));
        }
    }
}
