/*
 * Handles a ChangeRailroadEligibility message by changing one eligibility entry under an existing
 * railroad eligibility record. The plan is resolved as an Insurer, and the group insurance and
 * gender are resolved too. They are passed with the coverage, dates, id number, name and person
 * code to ChangeRailroadEligibility. The record is saved, and the reply echoes the message's
 * EligibilityId.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeRailroadEligibilityHandler : IMessageHandler<ChangeRailroadEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeRailroadEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeRailroadEligibility message)
        {
            // The parent record is looked up by ParentId and never created here, so it must
            // already exist.
            var re = this.repository.GetById<PatientRailroadEligible>(message.ParentId);

            var plan = message.PlanId != null ? this.repository.GetById<Insurer>(message.PlanId) : null;
            // GroupInsuranceId is parsed as a long, so a non-numeric value throws FormatException.
            var groupInsurance = String.IsNullOrEmpty(message.GroupInsuranceId) ? null : this.repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var gender = string.IsNullOrEmpty(message.GenderId) ? null : this.repository.GetById<Sex>(message.GenderId);

            re.ChangeRailroadEligibility(message.EligibilityId, plan, groupInsurance, gender,
                message.CoverageType, message.DateOfBirth, 
                message.StartDate, message.EndDate, message.IdNumber, 
                message.RailroadName, message.PersonCode);
            this.repository.SaveChanges(re);
            // The reply uses the EligibilityId sent in, not an id read back from the entity.
            var response = new MessageResponse(message.MessageId, message.EligibilityId, ResponseType.Done, null);
            this.bus.Reply(response);
        }
    }
}
