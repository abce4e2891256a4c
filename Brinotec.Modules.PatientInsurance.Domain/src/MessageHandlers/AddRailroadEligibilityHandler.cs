/*
 * Adds one eligibility to an existing PatientRailroadEligible found by the message's ParentId,
 * using the plan, group and gender looked up from the message ids. It saves the parent and replies
 * with the id of the last entry in RailroadEligiblities after the save.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddRailroadEligibilityHandler : IMessageHandler<AddRailroadEligibility>
    {
        public AddRailroadEligibilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;

        public void Handle(AddRailroadEligibility message)
        {
            var railroad = repository.GetById<Domain.PatientRailroadEligible>(message.ParentId);

            // PlanId is nullable, and the plan is loaded as an Insurer.
            var insurer = message.PlanId.HasValue ? repository.GetById<Common.Models.Insurer>(message.PlanId) : null;
            // The group id string is parsed to long, so non-numeric text throws before the save.
            var group = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var gender = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Common.Models.Sex>(message.GenderId);


            railroad.AddRailroadEligiblity(insurer,
                group,
                gender, message.CoverageType, message.DateOfBirth, message.StartDate, message.EndDate, message.IdNumber, message.RailroadName, message.PersonCode);

            
            repository.SaveChanges(railroad);
           
            // The new entry is found by position, so this depends on AddRailroadEligiblity
            // appending to the end and the collection keeping that order.
            var item = railroad.RailroadEligiblities.LastOrDefault();

            var response = new MessageResponse(message.MessageId, item.Id, ResponseType.Success);

            bus.Reply(response);
        }
    }
}
