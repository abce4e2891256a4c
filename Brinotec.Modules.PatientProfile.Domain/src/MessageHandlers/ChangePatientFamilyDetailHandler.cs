/*
 * Applies a family-detail edit to a stored patient. Each referenced lookup entity is loaded from
 * the repository, and the household fields are written directly onto the patient. Father and
 * mother details go through the patient's change methods together with the acting person. The
 * handler then saves, raises PatientUpdatedEvent and replies on the bus with the patient id. The
 * steps run in order within one Handle call and the event and reply come after the save, so a
 * failure in parsing, lookup or saving sends neither.
 */
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Patient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangePatientFamilyDetailHandler : IMessageHandler<ChangePatientFamilyDetail>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        /// <summary>
        /// Carries the caller; User is nullable and, when set, is the id used to load the acting
        /// Person.
        /// </summary>
        private readonly RequestContext context;

        public ChangePatientFamilyDetailHandler(IDomainRepository repository, IBus bus, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
        }

        public void Handle(ChangePatientFamilyDetail message)
        {
            var targetPatient = repository.GetById<Patient>(long.Parse(message.PatientId));
            // Without a caller, the change methods still receive a freshly built Person rather
            // than null.
            var changingPerson = new Person();

            if (context.User.HasValue)
            {
                changingPerson = repository.GetById<Person>(context.User.ToString());
            }

            // Each optional reference is loaded only when its id is non-empty; an empty or null id
            // yields null, which clears that reference on the patient. Employer ids are parsed as
            // long, so non-numeric text throws FormatException, while state and income-period ids
            // go to the repository as strings.
            var fathersEmployer = string.IsNullOrEmpty(message.FathersEmployerId) ? null : this.repository.GetById<Employer>(long.Parse(message.FathersEmployerId));
            var mothersEmployer = string.IsNullOrEmpty(message.MothersEmployerId) ? null : this.repository.GetById<Employer>(long.Parse(message.MothersEmployerId));
            var spouseEmployer = string.IsNullOrEmpty(message.SpousesEmployerId) ? null : this.repository.GetById<Employer>(long.Parse(message.SpousesEmployerId));
            var fathersBirthState = string.IsNullOrEmpty(message.FathersBirthStateId) ? null : this.repository.GetById<State>(message.FathersBirthStateId);
            var mothersBirthState = string.IsNullOrEmpty(message.MothersBirthStateId) ? null : this.repository.GetById<State>(message.MothersBirthStateId);
            var protosHouseholdIncomePeriod = string.IsNullOrEmpty(message.HouseholdIncomePeriodId) ? null : this.repository.GetById<HouseholdIncomePeriod>(message.HouseholdIncomePeriodId);

            // These household fields are assigned straight onto the patient without the acting
            // person, unlike the parent details below.
            targetPatient.SpousesEmployer = spouseEmployer;
            targetPatient.NumberInHousehold = message.NumberInHouseHold;
            targetPatient.TotalHouseholdIncome = message.TotalHouseholdIncome;
            targetPatient.HouseholdIncomePeriod = protosHouseholdIncomePeriod;
            
            targetPatient.ChangeFatherDetail(changingPerson, message.FathersName, message.FathersBirthCity,
                fathersBirthState, fathersEmployer, message.FathersPhone, message.FathersCellPhone, message.FathersEmailAddress);
            targetPatient.ChangeMotherDetail(changingPerson, message.MothersMaidenName, message.MothersBirthCity,
                mothersBirthState, mothersEmployer, message.MothersPhone, message.MothersCellPhone, message.MothersEmailAddress);

            repository.SaveChanges(targetPatient);

            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            // The reply carries the saved patient's Id as its second value.
            var responseMessage = new MessageResponse(message.MessageId, targetPatient.Id.ToString(), ResponseType.Success);
            this.bus.Reply(responseMessage);
        }
    }
}
