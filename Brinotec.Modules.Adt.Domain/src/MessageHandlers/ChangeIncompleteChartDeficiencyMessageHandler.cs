/*
 * Handles ChangeIncompleteChartDeficiency by loading the incomplete chart, updating one of its
 * deficiencies with resolution, delinquency, deletion and comment data, and saving the chart. The
 * reply is Success either way. It echoes the deficiency id from the message when the chart exists
 * and is null when it does not.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ChangeIncompleteChartDeficiencyMessageHandler : IMessageHandler<ChangeIncompleteChartDeficiency>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeIncompleteChartDeficiencyMessageHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeIncompleteChartDeficiency message)

        {
            // An IncompleteChartId of 0 is treated as absent and leads straight to the null reply
            // without a repository lookup.
            var incompleteChart = message.IncompleteChartId != 0 ? repository.GetById<IncompleteChartEntity>(message.IncompleteChartId) : null;
            if (incompleteChart != null)
            {                
                incompleteChart.UpdateChartDeficiency(message.IncompleteChartDeficiencyId, message.DateResolved, message.DateDelinquent, message.DateDeleted, message.DeleteReason, message.Comments);
                repository.SaveChanges(incompleteChart);
                bus.Reply(new MessageResponse(message.MessageId, message.IncompleteChartDeficiencyId, ResponseType.Success));
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
        }
    }
}
