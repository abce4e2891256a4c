/*
 * Handles a request to create an inpatient ward parameter set. It validates the ward id, resolves
 * the ward and any optional lookups, and fills a new entity through SetupParameters. It then saves
 * the entity and replies with its id. No exceptions are caught here.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Shared.Models;
    using Common.Messages;
    using Brinotec.Modules.Adt.Domain.Domain;
    using Infrastructure.Core;
    using Infrastructure.Repository;
    using Messages;
    using Common.Models;

    /// <summary>
    ///     Handles messages that create inpatient ward parameters.
    /// </summary>
    public class CreateInpatientWardParametersHandler : IMessageHandler<CreateInpatientWardParameters>
    {
        /// <summary>
        ///     The repository for the domain.
        /// </summary>
        private readonly IDomainRepository repository;

        /// <summary>
        ///     The message bus.
        /// </summary>
        private readonly IBus bus;

        public CreateInpatientWardParametersHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        /// <summary>
        ///     Creates inpatient ward parameters.
        /// </summary>
        /// <param name="message"> Message content </param>
        public void Handle(CreateInpatientWardParameters message)
        {
            // Only the ward id is checked; the optional lookup ids may be blank.
            if (message.WardId <= 0)
            {
                throw new ArgumentException();
            }           
            // A new entity is always created; existing parameter sets for the same ward are not
            // looked up.
            InpatientWardParametersEntity inpatientWardParameters = new InpatientWardParametersEntity();
            var ward = this.repository.GetById<Ward>(message.WardId);
            // A blank or whitespace-only id counts as absent and becomes a null argument.
            var defaultStartDateCalc = string.IsNullOrWhiteSpace(message.DefaultStartDateCalculationId) ? null : this.repository.GetById<InpatientDefaultStartDateCalc>(message.DefaultStartDateCalculationId);
            var labelForWardStaff = string.IsNullOrWhiteSpace(message.LabelForWardStaffId) ? null : this.repository.GetById<InpatientLabelForWardStaff>(message.LabelForWardStaffId);
            var labelForPharmacy = string.IsNullOrWhiteSpace(message.LabelForPharmacyId) ? null : this.repository.GetById<InpatientLabelForPharmacy>(message.LabelForPharmacyId);
            // The argument order must match the SetupParameters signature, as in the change
            // handler.
            inpatientWardParameters.SetupParameters(defaultStartDateCalc, labelForWardStaff, labelForPharmacy, ward, message.DaysUntilStopDatetime, message.SameStopDateOnAllOrders, message.TimeOfDayThatOrdersStop, message.StartTimeFor24HourMar, message.StopTimeForMar, message.DaysNewLabelsLast, message.WardLabelPrinter, message.PharmacyLabelPrinter, message.LabelOnAutoDiscontinue, message.MarHeaderLabels, message.SelfMedInOrderEntry, message.PreExchangeEnvelopes, message.MarOrderSelectionDefault, message.PrintPendingOrdersOnMar, message.DaysUntilStopForOneTime);
            this.repository.SaveChanges(inpatientWardParameters);
            // Id is read after SaveChanges, and the reply echoes MessageId for correlation.
            this.bus.Reply(new MessageResponse(message.MessageId, inpatientWardParameters.Id.ToString()));
        }
    }
}
