/*
 * Adds a visit type to an employer group insurance record. The handler validates and parses the
 * group id and loads the group and the optional visit type. It wraps them in a new link entity
 * that carries the group number, hands that entity to the group, saves the group and replies Ok
 * with the group's id.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddEmployerGroupInsuranceVisitTypeHandler : IMessageHandler<AddEmployerGroupInsuranceVisitType>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddEmployerGroupInsuranceVisitTypeHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddEmployerGroupInsuranceVisitType message)
        {
            if (string.IsNullOrWhiteSpace(message.GroupInsuranceId)) throw new ArgumentNullException();

            long groupInsuranceId = 0;
            // The id must parse as a long: "42" gives 42, while "12a" or a value beyond the long
            // range throws ArgumentException before anything is loaded.
            if (!long.TryParse(message.GroupInsuranceId, out groupInsuranceId))
            {
                throw new ArgumentException();
            }

            // Without a VisitTypeId the link entity is built with a null visit type.
            var visitType = message.VisitTypeId.HasValue ? repository.GetById<VisitType>(message.VisitTypeId.Value) : null;
            var group = repository.GetById<EmployerGroupInsuranceEntity>(groupInsuranceId);
            var visitTypeEntity = new EmployerGroupInsuranceVisitTypeEntity(group, visitType);

            visitTypeEntity.UpdateGroupInsuranceVisitType(message.VisitTypeGroupNumber);

            group.AddOrUpdateVisitType(visitTypeEntity);

            repository.SaveChanges(group);
            bus.Reply(new MessageResponse(message.MessageId, group.Id.ToString(), ResponseType.Ok));
        }
    }
}
