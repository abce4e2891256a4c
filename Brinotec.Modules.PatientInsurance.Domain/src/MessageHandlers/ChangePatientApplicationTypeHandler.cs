/*
 * Handles ChangePatientApplicationType. It loads the patient application type record by its
 * numeric id and sets the new application type through ChangeApplicationType. It then saves the
 * record and replies Ok with the record's id as a string.
 */
#region


using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePatientApplicationTypeHandler :
        IMessageHandler<ChangePatientApplicationType>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        public ChangePatientApplicationTypeHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangePatientApplicationType message)
        {
            // Convert.ToInt64 turns a null id into 0 and throws FormatException for non-numeric
            // text, so an id like "x" stops the handler before any change.
            var patApplicationType = this.repository.GetById<PatientApplicationTypeEntity>(Convert.ToInt64(message.PatientApplicationTypeId));
            patApplicationType.ChangeApplicationType(message.ApplicationType);
            repository.SaveChanges(patApplicationType);
            var response = new MessageResponse(message.MessageId, patApplicationType.Id.ToString(), ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
