/*
 * A partial handler for a create-patient message. This part only stores the repository, bus and
 * request context passed to its constructor, and holds no handling logic itself.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public partial class CreateMspPatientHandler : IMessageHandler<CreateMspPatient>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;
        private readonly RequestContext _context;
        public CreateMspPatientHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            _repository = repository;
            _bus = bus;
            _context = context;
        }
    }
}
