/*
 * Handles ChangePatientIncompleteChart by loading the incomplete chart and the optional people who
 * coded the chart and prepared the bill. It then passes every status date and comment from the
 * message to UpdateIncompleteChartStatus and saves. A found chart is answered with its id; an
 * unknown id gets Success with a null payload.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Common.Models;
using Brinotec.Common.Constants;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ChangePatientIncompleteChartHandler : IMessageHandler<ChangePatientIncompleteChart>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangePatientIncompleteChartHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangePatientIncompleteChart message)
        {
            // Unlike the other lookups, a blank IncompleteChartId throws and no reply is sent. A
            // non-numeric value also makes Convert.ToInt64 throw.
            if (string.IsNullOrWhiteSpace(message.IncompleteChartId))
                throw new ArgumentNullException();
            var incompleteChart = repository.GetById<IncompleteChartEntity>(Convert.ToInt64(message.IncompleteChartId));
            var chartCodedBy = !string.IsNullOrWhiteSpace(message.ChartCodedById) ? repository.GetById<Person>(message.ChartCodedById) : null;
            var billPrepBy = !string.IsNullOrWhiteSpace(message.BillPrepDoneById) ? repository.GetById<Person>(message.BillPrepDoneById) : null;
            if (incompleteChart != null)
            {
                // The chart's own BeginDate is passed back in, so the begin date is never taken
                // from the message; all other dates come from it.
                incompleteChart.UpdateIncompleteChartStatus(incompleteChart.BeginDate, message.SurgeryDate, message.DateChartReceived,message.ReadyToCodeDate,message.DateChartCoded,message.DateChartCompleted, message.DateBillPrepCompleted, message.DateBilled, message.DeleteDate,message.Comments,message.DateChartTagged,message.DateInsuranceIdentified, chartCodedBy, billPrepBy);
                repository.SaveChanges(incompleteChart);
                bus.Reply(new MessageResponse(message.MessageId, incompleteChart.Id.ToString(), ResponseType.Success));
            }
            else
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success));
        }
    }
}
