/*
 * Stores assignment-of-benefits and release-of-information dates on an insured patient. Each date
 * is optional, and the current user's Person record is attached when the request context has one.
 * The patient is saved once and a Success reply carries the patient's Id.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddAobRoiHandler : IMessageHandler<AddAobRoi>
    {
        readonly IDomainRepository repository;
        readonly IBus bus;
        readonly RequestContext context;

        public AddAobRoiHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(AddAobRoi message)
        {
            // Stays null when the request has no user, and that null is passed on to both date
            // methods.
            Person person = null;
            var patient = repository.GetById<InsuredPatient>(message.PatientId);

            if(context.User.HasValue)
            {
                person = repository.GetById<Person>(context.User.Value.ToString());
            }

            // If neither date is present, the patient is still saved and Success is still replied.
            if (message.AobDate.HasValue)
            {
                patient.AddAssignmentOfBenefitsDate(person, message.AobDate.Value);
            }

            if (message.RoiDate.HasValue)
            {
                patient.AddReleaseOfInformationDate(person, message.RoiDate.Value);   
            }

            repository.SaveChanges(patient);

            var response = new MessageResponse(message.MessageId, patient.Id, ResponseType.Success);
            bus.Reply(response);
        }
    }
}
