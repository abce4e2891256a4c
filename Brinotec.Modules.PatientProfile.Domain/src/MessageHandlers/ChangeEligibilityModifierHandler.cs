/*
 * Handles ChangeEligibilityModifier by loading an existing EligibilityModifiers row, changing its
 * description and type, saving it through the query repository and replying with its ID. Failures
 * in the save or the reply become a Failed reply coded as a lock conflict, an NHibernate ADO error
 * or an unhandled exception.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using System;
using NHibernate.Cache.Extensions.Exceptions;
using NHibernate;
using Brinotec.Common.Constants;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeEligibilityModifierHandler : IMessageHandler<ChangeEligibilityModifier>
    {
        private readonly IQueryRepository repository;
        private readonly IBus bus;

        public ChangeEligibilityModifierHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeEligibilityModifier message)
        {
            // The id goes through Convert.ToInt64. Both the lookup and the change sit outside the
            // try block, so their exceptions propagate with no reply.
            var modifier = repository.GetById<EligibilityModifiers>(Convert.ToInt64(message.EligibilityModifierId));
            modifier.ChangeModifier(message.ModifierDescription, message.Type);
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
                // This uses the same test as AddEligibilityModifierHandler: the exact
                // RowLockingException type, or an inner message containing "CANNOT ACQUIRE LOCK"
                // or "LOCKING CONFLICT" after ToUpper, so letter case does not matter. This reply
                // and the ADO one carry a null message id.
                if ((ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException)) || (ex.InnerException != null && ex.InnerException.Message != null && (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))//Caught when we updated a bunch of data and got a error due to concurrency conflicit
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failed,
                              CommonErrorCodes.RaceConditionOccurred.ToString()));
                }
                else if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                {
                    // Only types derived from ADOException match here; ADOException itself and a
                    // missing inner exception end in the last branch.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.HibernateError.ToString()));
                } 
                else
                {
                    // Anything else is replied as Failed, carrying the request's message id.
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Failed,
                              CommonErrorCodes.UnHandledException.ToString()));
                }
            }
        }
    }
}
