/*
 * Handles a request to change an existing inpatient ward parameter set. It validates the two
 * numeric ids, loads the stored entity, the ward and any optional lookups. It then reapplies every
 * value through SetupParameters, saves, and replies with the entity id. Nothing is caught, so any
 * failure in a lookup or save propagates to the caller and no reply is sent.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Shared.Models;
    using Common.Messages;
    using Brinotec.Modules.Adt.Domain.Domain;
    using Messages;
    using Infrastructure.Core;
    using Infrastructure.Repository;
    using Common.Models;

    /// <summary>
    ///     Handles messages that change the inpatient ward parameters.
    /// </summary>
    public class ChangeInpatientWardParametersHandler : IMessageHandler<ChangeInpatientWardParameters>
    {
        /// <summary>
        ///     The repository for the domain.
        /// </summary>
        private readonly IDomainRepository repository;

        /// <summary>
        ///     The message bus.
        /// </summary>
        private readonly IBus bus;

        public ChangeInpatientWardParametersHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        /// <summary>
        ///    Modifies current inpatient ward parameters
        /// </summary>
        /// <param name="message"> Message content </param>
        public void Handle(ChangeInpatientWardParameters message)
        {          
            // Both ids are numeric; zero or negative values are rejected before any repository
            // access.
            if (message.WardId <= 0)
            {
                throw new ArgumentException();
            }

            if (message.InpatientWardParametersId <= 0)
            {
                throw new ArgumentException();
            }
            // The stored entity is updated in place, so the reply at the end returns the same Id
            // that was requested.
            var inpatientWardParameters = this.repository.GetById<InpatientWardParametersEntity>(message.InpatientWardParametersId);
            var ward = this.repository.GetById<Ward>(message.WardId);
            // A blank or whitespace-only id means no value, and null is handed to SetupParameters.
            var defaultStartDateCalc = string.IsNullOrWhiteSpace(message.DefaultStartDateCalculationId) ? null : this.repository.GetById<InpatientDefaultStartDateCalc>(message.DefaultStartDateCalculationId);
            var labelForWardStaff = string.IsNullOrWhiteSpace(message.LabelForWardStaffId) ? null : this.repository.GetById<InpatientLabelForWardStaff>(message.LabelForWardStaffId);
            var labelForPharmacy = string.IsNullOrWhiteSpace(message.LabelForPharmacyId) ? null : this.repository.GetById<InpatientLabelForPharmacy>(message.LabelForPharmacyId);
            // Positional arguments: their order must follow the SetupParameters signature, and
            // same-typed values such as the two printers would still compile if swapped.
            inpatientWardParameters.SetupParameters(defaultStartDateCalc, labelForWardStaff, labelForPharmacy, ward, message.DaysUntilStopDatetime, message.SameStopDateOnAllOrders, message.TimeOfDayThatOrdersStop, message.StartTimeFor24HourMar, message.StopTimeForMar, message.DaysNewLabelsLast, message.WardLabelPrinter, message.PharmacyLabelPrinter, message.LabelOnAutoDiscontinue, message.MarHeaderLabels, message.SelfMedInOrderEntry, message.PreExchangeEnvelopes, message.MarOrderSelectionDefault, message.PrintPendingOrdersOnMar, message.DaysUntilStopForOneTime);
            this.repository.SaveChanges(inpatientWardParameters);
            // The reply echoes MessageId for correlation and carries the entity id as text.
            this.bus.Reply(new MessageResponse(message.MessageId, inpatientWardParameters.Id.ToString()));
        }

    }
}
