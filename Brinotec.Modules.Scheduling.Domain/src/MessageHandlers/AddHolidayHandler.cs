using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Models = Brinotec.Modules.Scheduling.Models;
using Message = Brinotec.Modules.Scheduling.Messages;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Services;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class AddHolidayHandler : IMessageHandler<Message.AddHoliday>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        private readonly ISchedulingHolidayService schedulingHolidayService;

        public AddHolidayHandler(IDomainRepository repository, IBus bus,
            ISchedulingHolidayService schedulingHolidayService)
        {
            this.repository = repository;
            this.bus = bus;
            this.schedulingHolidayService = schedulingHolidayService;
        }

        public void Handle(Message.AddHoliday message)
        {
            // The holiday service does the work; the added holiday's id is passed back as the reply
            // payload.
            string retvalue = this.schedulingHolidayService.AddHoliday(message.HolidayDate, message.HolidayName);

            // A null return from the service would throw here before the reply is sent. "0^" carries
            // the reason the holiday was not added (the date already is one); the text after the
            // prefix is sent back as the failure reason.
            if (retvalue.StartsWith("0^"))
            {
                this.bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Failure, retvalue.Replace("0^", "")));
                return;
            }

            this.bus.Reply(new MessageResponse(message.MessageId, retvalue.ToString()));
        }
    }
}
