/*
 * Handles EditHoliday by changing the holiday's name and date, saving it and replying Success with
 * its id. Only the save and the reply are inside the try, so exceptions from loading or Change
 * propagate unmapped. A caught exception is mapped by its inner exception to a Failure reply with
 * a lock-conflict, database-unavailable or unknown code. Failure replies carry a null message id.
 */
using System;
using System.Linq;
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

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class EditHolidayHandler : IMessageHandler<EditHoliday>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public EditHolidayHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }
        public void Handle(EditHoliday message)
        {
            // Convert.ToInt64 turns a null HolidayId into 0 and throws on non-numeric text.
            var holiday = repository.GetById<HolidayEntity>(Convert.ToInt64(message.HolidayId));
            holiday.Change(message.HolidayName, message.HolidayDate);
            try
            {
                repository.SaveChanges(holiday);
                var response = new MessageResponse(message.MessageId, holiday.Id.ToString(), ResponseType.Success);
                // Reply is inside the try, so an exception thrown by it is also caught and
                // answered with a Failure reply.
                bus.Reply(response);
            }
            catch (Exception ex)
            {
                // The type must match exactly, so a subclass of RowLockingException is not caught
                // by this branch and may still reach the message check below.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
                {
                   bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.ConcurancyLockConflict.ToString()));
                }
                else if (ex.InnerException != null && (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.ConcurancyLockConflict.ToString()));
                }
                else if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.DatabaseNotAvailableError.ToString()));
                }
                else
                {
                    // Any other failure replies Failure with the Unknown code.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.Unknown.ToString()));
                }
            }
        }
    }
}
