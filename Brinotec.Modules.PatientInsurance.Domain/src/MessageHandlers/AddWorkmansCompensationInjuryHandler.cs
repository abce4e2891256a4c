/*
 * Handles an AddWorkmansCompensationInjury message. It loads the patient's WorkmansCompensation
 * record, keyed by patient id, or creates one for the patient, then adds an injury entry through
 * ChangeWorkmansCompensationInjury using the looked-up insurer, employer, group and claim status
 * plus the message's dates and text. After saving, it replies with the id of the last entry in
 * WorkmansCompensationInjuryEntries.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddWorkmansCompensationInjuryHandler : IMessageHandler<AddWorkmansCompensationInjury>
    {
        public AddWorkmansCompensationInjuryHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;

        public void Handle(AddWorkmansCompensationInjury message)
        {

            // The compensation record is keyed by the patient id.
            var item = repository.GetById<WorkmansCompensation>(message.PatientId);
            // Unlike the other handlers, the patient is looked up without first checking for an
            // empty id.
            var patient = repository.GetById<Common.Models.Patient>(message.PatientId);

            if (item == null)
            {
                item = new WorkmansCompensation { Patient = patient };
            }

            var insurer = message.InsurerId.HasValue ? repository.GetById<Common.Models.Insurer>(message.InsurerId) : null;
            // Employer and group ids are strings parsed to long, so non-numeric text throws before
            // the save.
            var employer = string.IsNullOrEmpty(message.PatientsEmployerId) ? null : repository.GetById<Common.Models.Employer>(long.Parse(message.PatientsEmployerId));
            var group = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var claimStatus = string.IsNullOrEmpty(message.ClaimStatusId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.ClaimStatus>(message.ClaimStatusId);


            // The leading argument is passed as null, and the remaining values come from the
            // lookups above and the message.
            item.ChangeWorkmansCompensationInjury(null, insurer, employer, group, claimStatus, message.ClaimFiled,message.ClaimNumber, message.ContactInfo,
                message.DateLastWorked, message.DateOfInjury, message.DescOfInjury,message.DisabilityEndDate ,message.DisabilityStartDate, message.EffectiveDate,
                message.ExpirationDate,message.Notes, message.PatientsAttorney, message.TypeOfAccident,message.WorkReturnAuthDate);

            repository.SaveChanges(item);

            // The new entry is found by position, so this depends on the change method adding it
            // at the end of the collection.
            var item2 = item.WorkmansCompensationInjuryEntries.LastOrDefault();

            var response = new MessageResponse(message.MessageId, item2.Id, ResponseType.Success);

            bus.Reply(response);
        }
    }
}
