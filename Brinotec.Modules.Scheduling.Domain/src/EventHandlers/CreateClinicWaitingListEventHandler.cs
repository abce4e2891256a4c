/*
 * Creates a waiting list for a clinic on request. The clinic is loaded by its parsed id, a new
 * ResourceWaitingList builds the list for it, and the result is saved. Nothing happens when the id
 * is empty, the clinic is missing, or no list is built.
 */
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class CreateClinicWaitingListEventHandler : IEventHandler<CreateClinicWaitingList>
    {
        private readonly IDomainRepository _respository;

        public CreateClinicWaitingListEventHandler(IDomainRepository repository)
        {
            _respository = repository;
        }

        public void Handle(CreateClinicWaitingList args)
        {
            var clinic = string.IsNullOrEmpty(args.ClinicId) ? null : _respository.GetById<Clinic>(long.Parse(args.ClinicId));
            if (clinic == null)
                return;

            var entity = new ResourceWaitingList().CreateWaitingList(clinic);

            if (entity == null)
                return;

            _respository.SaveChanges(entity);
        }
    }
}
