/*
 * Gives a location default registration parameters when it has none. It replies with the new
 * parameters' id, or with an empty success reply when nothing changed.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Messages;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class SetDefaultRegistrationParametersHandler : IMessageHandler<SetDefaultRegistrationParameters>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;

        public SetDefaultRegistrationParametersHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(SetDefaultRegistrationParameters message)
        {
            // LocationId is converted with Convert.ToInt64, so non-numeric text throws here.
            var facility = repository.GetById<LocationEntity>(System.Convert.ToInt64(message.LocationId));
            // Defaults are created only when the location exists and has no parameters. Repeating
            // the message therefore changes nothing and gets the empty reply.
            if (facility != null && facility.Parameters == null)
            {
                facility.SetDefaultParameters();
                repository.SaveChanges(facility);

                // Parameters is read after the save, and its Id becomes the reply payload.
                var response = new MessageResponse(message.MessageId, facility.Parameters.Id.ToString(), ResponseType.Success, null);
                bus.Reply(response);
                return;
            }

            // The reply is still a success when the location was not found or already had
            // parameters.
            var responseWithNoChanges = new MessageResponse(message.MessageId, null, ResponseType.Success, null);
            bus.Reply(responseWithNoChanges);
        }
    }
}
