/*
 * Changes the group number of a visit type already attached to an employer group insurance record.
 * The visit type is found by its id among the group's visit types, then the group is saved and the
 * reply carries the group's id.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeEmployerGroupInsuranceVisitTypeHandler : IMessageHandler<ChangeEmployerGroupInsuranceVisitType>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeEmployerGroupInsuranceVisitTypeHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeEmployerGroupInsuranceVisitType message)
        {
            if (string.IsNullOrWhiteSpace(message.GroupInsuranceId)) throw new ArgumentNullException();
            // Both ids are required. Only the group id is parsed; the visit type id is matched as
            // text against each visit type's Id.
            if (string.IsNullOrWhiteSpace(message.GroupInsuranceVisitTypeId)) throw new ArgumentNullException();

            long groupInsuranceId = 0;
            if (!long.TryParse(message.GroupInsuranceId, out groupInsuranceId))
            {
                throw new ArgumentException();
            }

            var group = repository.GetById<EmployerGroupInsuranceEntity>(groupInsuranceId);
            var visitType = group.VisitTypes.FirstOrDefault(x => x.Id == message.GroupInsuranceVisitTypeId);
            if (visitType != null)
            {
                visitType.UpdateGroupInsuranceVisitType(message.VisitTypeGroupNumber);

                // The updated entity is handed back to the group through the same
                // AddOrUpdateVisitType call that is used when adding a visit type.
                group.AddOrUpdateVisitType(visitType);

                repository.SaveChanges(group);
                bus.Reply(new MessageResponse(message.MessageId, group.Id.ToString(), ResponseType.Ok));
            }
            else
            {
                // When no visit type matches, nothing is saved and the reply is still Ok, but with
                // an empty id.
                bus.Reply(new MessageResponse(message.MessageId, string.Empty, ResponseType.Ok));
            }
        }
    }
}
