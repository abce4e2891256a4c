/*
 * Updates a scheduling resource group from a ChangeResourceGroup request: its name, an optional
 * inactivation date and its whole list of linked entries, then saves and replies. Only the save
 * and the success reply sit inside the try. Save failures are sorted by their inner exception into
 * conflict, update-failed or unknown error codes, each sent as an Exception reply.
 */
using Brinotec.Common;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    public class ChangeResourceGroupHandler : IMessageHandler<ChangeResourceGroup>
    {
        readonly IQueryRepository repository;
        readonly IBus bus;

        public ChangeResourceGroupHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeResourceGroup message)
        {
            var resourceGroup = repository.GetById<SchedulingResourceGroup>(message.ResourceGroupId);
            resourceGroup.Name = message.Name;
            // DateTime.MinValue, the value of an unset DateTime, means no change, so the stored
            // inactivation date stays.
            if (message.InactivationDate != DateTime.MinValue)
            {
                resourceGroup.InactivationDate = message.InactivationDate;
            }
            // The list is replaced, not merged: the given ids become entities loaded one by one,
            // and a null list clears every link.
            if (message.GrouvellaTosAdded != null)
            {
                resourceGroup.GrouvellaTos = message.GrouvellaTosAdded.Select(resId => repository.GetById<ResourceGrouvellaTo>(Convert.ToInt64(resId))).ToList();
            }
            else
            {
                resourceGroup.GrouvellaTos = new List<ResourceGrouvellaTo>();
            }
            try
            {
                repository.SaveChanges(resourceGroup);
                bus.Reply(new MessageResponse(message.MessageId, resourceGroup.ID.ToString(), ResponseType.Success, null));
            }
            catch (Exception ex)
            {
                // Only the inner exception is examined, and its type must match exactly; a
                // subclass does not count.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(NHibernate.Cache.Extensions.Exceptions.RowLockingException))
                {
                    // Error replies carry no message id and no entity id, only the code.
                    bus.Reply(new MessageResponse(null, null, ResponseType.Exception, CommonErrorCodes.RecordUpdateConflict.ToString()));
                }
                else if (ex.InnerException != null && ((ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Exception, CommonErrorCodes.RecordUpdateConflict.ToString()));
                }
                else
                {
                    // IsSubclassOf is false for ADOException itself, so a plain ADOException maps
                    // to Unknown.
                    if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                    {
                        bus.Reply(new MessageResponse(null, null, ResponseType.Exception, CommonErrorCodes.RecordUpdateFailed.ToString()));
                    }
                    else
                    {

                        // This also covers exceptions that have no inner exception at all.
                        bus.Reply(new MessageResponse(null, null, ResponseType.Exception, CommonErrorCodes.Unknown.ToString()));
                    }
                }
            }
        }
    }
}
