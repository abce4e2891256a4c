/*
 * Creates a new EligibilityModifiers entry from an AddEligibilityModifier message, saves it
 * through the query repository and replies with its ID. Failures in the save or the reply are
 * caught and turned into a Failed reply whose error code marks the cause as a lock conflict, an
 * NHibernate ADO error or anything else. No domain event is raised.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using System;
using NHibernate.Cache.Extensions.Exceptions;
using NHibernate;
using Brinotec.Common.Constants;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class AddEligibilityModifierHandler : IMessageHandler<AddEligibilityModifier>
    {
        private readonly IQueryRepository repository;
        private readonly IBus bus;

        public AddEligibilityModifierHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddEligibilityModifier message)
        {
            var modifier = new EligibilityModifiers();
            modifier.ChangeModifier(message.ModifierDescription, message.Type);
            // Only the save and the reply are guarded; an exception from ChangeModifier above
            // propagates without any reply being sent.
            try
            {
                repository.SaveChanges(modifier);
                var reply = new MessageResponse(
                    message.MessageId,
                    modifier.ID.ToString());
                bus.Reply(reply);
            }
            catch (Exception ex)
            {
                // A lock conflict is recognised when the inner exception's type is exactly
                // RowLockingException, since GetType equality does not match subclasses. It is
                // also recognised when the inner message, upper-cased, contains either phrase; for
                // example, "cannot acquire lock on row" becomes "CANNOT ACQUIRE LOCK ON ROW" and
                // matches.
                if ((ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))||(ex.InnerException != null &&  ex.InnerException.Message!=null&&( ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")||ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))//Caught when we updated a bunch of data and got a error due to concurrency conflicit
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failed,
                              CommonErrorCodes.RaceConditionOccurred.ToString()));
                }
                else if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                {
                    // IsSubclassOf excludes ADOException itself, so an inner exception of exactly
                    // that type, or no inner exception at all, falls through to
                    // UnHandledException.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.HibernateError.ToString()));
                } 
                else
                {
                    // Here the error code is passed the same way as in the other branches, with the
                    // Failed type set.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.UnHandledException.ToString()));
                }
            }
        }
    }
}
