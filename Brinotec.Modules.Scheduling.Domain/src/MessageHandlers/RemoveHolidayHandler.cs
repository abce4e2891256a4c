/*
 * Handles RemoveHoliday by passing the holiday id to the scheduling holiday service and replying
 * Success with the service's result as text. No Failure reply is built here: whatever value comes
 * back is reported as Success. An exception from the service propagates without a reply.
 */
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Common.Constants;
using NHibernate;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class RemoveHolidayHandler : IMessageHandler<RemoveHoliday>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly ISchedulingHolidayService schedulingHolidayService;

        public RemoveHolidayHandler(IDomainRepository repository, IBus bus, ISchedulingHolidayService schedulingHolidayService)
        {
            this.repository = repository;
            this.bus = bus;
            this.schedulingHolidayService = schedulingHolidayService;
        }
        public void Handle(RemoveHoliday message)
        {
            var result = schedulingHolidayService.RemoveHoliday(message.HolidayId);
             // The result's ToString text is placed in the id slot of the reply.
             var response = new MessageResponse(message.MessageId, result.ToString(), ResponseType.Success);
             bus.Reply(response);
        }
    }
}
