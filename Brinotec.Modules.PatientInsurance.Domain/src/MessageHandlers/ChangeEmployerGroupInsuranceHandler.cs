/*
 * Renames an employer group insurance record. The handler validates and parses the group id, loads
 * the group, applies the new group name and number, saves, and replies Ok with the group's id. A
 * failure while saving or replying becomes an error reply whose code marks a lock conflict, a
 * database error or an unknown error.
 */
using System;
using Brinotec.Common.Constants;
using NHibernate.Exceptions;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeEmployerGroupInsuranceHandler : IMessageHandler<ChangeEmployerGroupInsurance>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeEmployerGroupInsuranceHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeEmployerGroupInsurance message)
        {
            // A missing or blank id throws ArgumentNullException and a non-numeric one throws
            // ArgumentException. Both happen outside the try, so neither becomes an error reply.
            if (string.IsNullOrWhiteSpace(message.GroupInsuranceId)) throw new ArgumentNullException();
            long groupInsuranceId = 0;
            if (!long.TryParse(message.GroupInsuranceId, out groupInsuranceId))
            {
                throw new ArgumentException();
            }

            var group = repository.GetById<EmployerGroupInsuranceEntity>(groupInsuranceId);
            group.ChangeEmployerGroupInsurance(message.GroupName, message.GroupNumber);
            
            try {

                repository.SaveChanges(group);
                bus.Reply(new MessageResponse(message.MessageId, group.Id.ToString(), ResponseType.Ok));

            } catch(Exception exc) {

                // Lock conflicts are detected by an inner RowLockingException of that exact type,
                // or by inner message text compared in upper case. Lock conflicts and database
                // errors both reply with a null message id.
                if(exc.InnerException != null && exc.InnerException.GetType() == typeof(NHibernate.Cache.Extensions.Exceptions.RowLockingException))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.ConcurrencyError.ToString()));
                }
                else if(exc.InnerException != null && (exc.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || exc.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.ConcurrencyError.ToString()));
                }
                else if(exc.InnerException != null && exc.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.DatabaseError.ToString()));
                }
                else
                {
                    // Any other failure, including one with no inner exception, replies
                    // UnknownError with the message id.
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, CommonErrorCodes.UnknownError.ToString()));
                }

            }
        }
    }
}
