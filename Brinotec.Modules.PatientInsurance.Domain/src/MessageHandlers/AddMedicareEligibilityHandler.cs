/*
 * Handles AddMedicareEligibility. It loads the patient's Medicare record by ParentId and resolves
 * the optional plan insurer, employer group insurance and sex from their ids. These go with the
 * message's coverage type, dates and identifiers to AddMedicareEligiblity, the record is saved,
 * and the handler replies Ok with the id of the added eligibility. Each optional reference stays
 * null when its id is absent or empty, so it is passed as null and not looked up.
 */
#region

using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using System.Linq;

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddMedicareEligibilityHandler :
        IMessageHandler<AddMedicareEligibility>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public AddMedicareEligibilityHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddMedicareEligibility message)
        {
            var patientInsurance = this.repository.GetById<PatientMedicareEligible>(message.ParentId);
            var planInsurer = message.PlanId.HasValue ? repository.GetById<Common.Models.Insurer>(message.PlanId) : null;
            // GroupInsuranceId is a numeric string, and long.Parse throws for text such as "abc"
            // before anything on the record is changed.
            var groupInsurance = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var sex = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Common.Models.Sex>(message.GenderId);
            patientInsurance.AddMedicareEligiblity(planInsurer, groupInsurance, sex, message.CoverageType,
                message.DateOfBirth, message.StartDate, message.EndDate, message.IdNumber, message.MedicareName, message.PersonCode);
            repository.SaveChanges(patientInsurance);
            // After saving, the last item of MedicareEligiblities supplies the reply id, as the
            // newly appended eligibility.
            var response = patientInsurance.MedicareEligiblities.LastOrDefault();
            var messageResponse = new MessageResponse(message.MessageId, response.Id, ResponseType.Ok);
            bus.Reply(messageResponse);
        }
    }
}
