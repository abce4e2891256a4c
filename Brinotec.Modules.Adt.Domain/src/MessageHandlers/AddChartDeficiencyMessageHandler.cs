/*
 * Handles an AddChartDeficiency command. It creates a new chart deficiency, attached to an
 * existing grouping when one is named, saves it through the repository and replies on the bus with
 * the new id as a success.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class AddChartDeficiencyMessageHandler : IMessageHandler<AddChartDeficiency>

    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddChartDeficiencyMessageHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddChartDeficiency message)

        {
            // A blank or whitespace GroupId skips the lookup and passes null, so the deficiency is
            // created with no grouping.
            var parentId = !string.IsNullOrWhiteSpace(message.GroupId) ? repository.GetById<ChartDeficiencyGrouping>(message.GroupId) : null;
            var chartDeficiency = new ChartDeficiencyEntity();
            chartDeficiency.AddChartDeficiency(message.Name, message.Synonym, parentId, message.Active);

            repository.SaveChanges(chartDeficiency);

            // The reply is sent only after SaveChanges returns; if the save throws, no reply is
            // sent from here.
            bus.Reply(new MessageResponse(message.MessageId, chartDeficiency.Id.ToString(), ResponseType.Success, null));
        }
    }
}
