/*
 * Reacts to a scheduled appointment by loading the clinic named by the event's ResourceId and
 * persisting it through the domain repository. The patient and, when the request context carries a
 * user, the matching Person are also looked up by id. Nothing is saved when ResourceId is empty or
 * no clinic is found.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Modules.Scheduling.Services;
using Person = Brinotec.Common.Models.Person;

namespace Brinotec.Modules.Scheduling.Domain.EventHandlers
{
    public class AppointmentScheduledEventHandler : IEventHandler<AppointmentScheduled>
    {        
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly RequestContext _context;
        private readonly IAppointmentAvailability _service;

        public AppointmentScheduledEventHandler(IDomainRepository repository, IBus bus, RequestContext context,IAppointmentAvailability service)
        {
            _repository = repository;
            _bus = bus;
            _context = context;
            _service = service;
        }
                     
        public void Handle(AppointmentScheduled args)
        {
            // ResourceId is parsed as the clinic's numeric id; non-numeric text makes long.Parse
            // throw.
            var clinic = string.IsNullOrEmpty(args.ResourceId) ? null : _repository.GetById<Clinic>(long.Parse(args.ResourceId));
            var patient = string.IsNullOrEmpty(args.PatientId) ? null : _repository.GetById<PatientEntity>(long.Parse(args.PatientId));
            // The user is looked up by a string key, unlike the clinic and patient, which use
            // parsed longs.
            var user = _context.User.HasValue ? _repository.GetById<Person>(_context.User.Value.ToString()) : null;

            if (clinic == null)
                return;

            _repository.SaveChanges(clinic);
        }
    }
}
