/*
 * Handles AddDeficiencyToIncompleteChart by loading the incomplete chart, the provider and the
 * chart deficiency named in the message. It adds a deficiency to the chart, stamps its delinquent
 * date and saves the chart. The reply always reports success, carrying the new deficiency's id
 * when the chart was found and null otherwise.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Shared.Models;
using System;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class AddDeficiencyToIncompleteChartMessageHandler : IMessageHandler<AddDeficiencyToIncompleteChart>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddDeficiencyToIncompleteChartMessageHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddDeficiencyToIncompleteChart message)

        {
            // An IncompleteChartId of 0 is treated as absent, so the lookup is skipped and the
            // reply carries null.
            var incompleteChart = message.IncompleteChartId != 0 ? repository.GetById<IncompleteChartEntity>(message.IncompleteChartId) : null;
            var provider = !string.IsNullOrWhiteSpace(message.ProviderId) ? repository.GetById<Person>(message.ProviderId) : null;
            // ChartDeficiencyId arrives as a string and is converted to long; a non-numeric value
            // makes Convert.ToInt64 throw before anything is saved.
            var chartDeficiency = !string.IsNullOrWhiteSpace(message.ChartDeficiencyId) ? repository.GetById<ChartDeficiency>(Convert.ToInt64(message.ChartDeficiencyId)) : null;
            if (incompleteChart != null)
            {
                var response = incompleteChart.AddChartDeficiency(provider, chartDeficiency,  message.Comments);
                response.DateDelinquent = message.DateDelinquent;

                repository.SaveChanges(incompleteChart);

                bus.Reply(new MessageResponse(message.MessageId, response.Id, ResponseType.Success));
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
        }
    }
}
