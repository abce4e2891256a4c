/*
 * Handles ChangeChartDeficiency by loading an existing chart deficiency and an optional grouping,
 * applying the new name, synonym, grouping and active flag, saving, and replying with the id. A
 * missing deficiency gets a Success reply with no payload. Exceptions during the change or save
 * are caught and turned into error replies whose code depends on the inner exception; these error
 * replies carry no message id.
 */
using System;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ChangeChartDeficiencyMessageHandler : IMessageHandler<ChangeChartDeficiency>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeChartDeficiencyMessageHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeChartDeficiency message)

        {
            // A ChartDeficiencyId of 0 skips the lookup. The grouping lookup still runs whether or
            // not the deficiency was found.
            var chartDeficiency = message.ChartDeficiencyId != 0 ? repository.GetById<ChartDeficiencyEntity>(message.ChartDeficiencyId) : null;
            var groupId = !string.IsNullOrWhiteSpace(message.GroupId) ? repository.GetById<ChartDeficiencyGrouping>(message.GroupId) : null;
            if (chartDeficiency != null)
            {
                try
                {
                    chartDeficiency.ChangeChartDeficiency(message.Name, message.Synonym, groupId, message.Active);
                    repository.SaveChanges(chartDeficiency);
                    bus.Reply(new MessageResponse(message.MessageId, chartDeficiency.Id.ToString(), ResponseType.Success));
                }
                catch (Exception ex)
                {
                    // Inner exceptions are checked in this order: the exact RowLockingException
                    // type, then a lock-related message, then any ADOException subclass. Anything
                    // else, including an exception with no inner exception, maps to
                    // ApplicationError503.
                    if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
                        bus.Reply(new MessageResponse(null, null, ResponseType.Error,CommonErrorCodes.ErrorOccurred502.ToString()));
                    else
                    {
                        if (ex.InnerException != null)
                        {
                            // ToUpper makes the match case-insensitive. An inner message
                            // containing "cannot acquire lock" or "Locking conflict" therefore
                            // gets ErrorOccurred502, the same code as a RowLockingException.
                            if ((ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") ||
                                 ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
                            {
                                bus.Reply(new MessageResponse(null, null, ResponseType.Error,
                                    CommonErrorCodes.ErrorOccurred502.ToString()));
                                return;
                            }
                        }


                        // IsSubclassOf excludes ADOException itself, so only derived types get
                        // DatabaseConstraintViolated501.
                        if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                            bus.Reply(new MessageResponse(null, null, ResponseType.Error,
                                CommonErrorCodes.DatabaseConstraintViolated501.ToString()));
                        else
                            bus.Reply(new MessageResponse(null, null, ResponseType.Error,
                                CommonErrorCodes.ApplicationError503.ToString()));
                    }
                }
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
           
        }
    }
}
