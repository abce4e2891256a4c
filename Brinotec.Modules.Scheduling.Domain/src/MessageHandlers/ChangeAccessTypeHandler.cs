/*
 * Updates an access type's name, inactive flag, R, G and B values and PreventAccess from a
 * ChangeAccessType message. It then saves it, raises AccessTypeChanged and replies with its ID.
 * Any exception from the save, the event or the reply is caught and turned into an error reply.
 * The error code is chosen from the inner exception.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;
    using Brinotec.Modules.Scheduling.Domain.Events;
    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;

    using Brinotec.Common;
    using Brinotec.Common.Constants;
    using Brinotec.Common.Messages;

    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;

    using NHibernate.Cache.Extensions.Exceptions;

    public class ChangeAccessTypeHandler : IMessageHandler<ChangeAccessType>
    {
        private readonly IQueryRepository repository;
        private readonly IBus bus;

        public ChangeAccessTypeHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeAccessType message)
        {
            // The load and the id conversion sit outside the try, so a failure there throws to the
            // caller instead of becoming an error reply.
            var accessType = this.repository.LoadById<AccessType>(Convert.ToInt64(message.AccessTypeId));
            accessType.Name = message.Name;
            accessType.Inactive = message.Inactive;
            accessType.R = message.R;
            accessType.G = message.G;
            accessType.B = message.B;
            accessType.PreventAccess = message.PreventAccess;

            try
            {
                repository.SaveChanges(accessType);

                DomainEvents.Raise(new AccessTypeChanged { AccessTypeId = accessType.ID });

                bus.Reply(new Common.Messages.MessageResponse(message.MessageId, accessType.ID.ToString()));
            }
            catch (Exception ex)
            {
                // An inner RowLockingException, or an inner message containing CANNOT ACQUIRE LOCK
                // or LOCKING CONFLICT in any letter case, gives the optimistic locking code;
                // ToUpper makes the text match case-insensitive.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException.GetType() == typeof(RowLockingException))
                    {
                        bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.SchedulingModuleDomainOptimisticLocking.ToString()));
                        return;
                    }

                    if (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")
                        || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                    {
                        bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.SchedulingModuleDomainOptimisticLocking.ToString()));
                        return;
                    }
                }

                // An inner exception of a type derived from NHibernate.ADOException gives the
                // connection error code. No inner exception, or any other type, gives the
                // operation failed code. IsSubclassOf is false for ADOException itself, so that
                // type also gets the operation failed code.
                if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.SchedulingModuleDomainDatabaseConnectionError.ToString()));
                }
                else
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.SchedulingModuleDomainDatabaseOperationFailed.ToString()));
                }
            }
        }
    }
}
