/*
 * Handles a ChangeWorkmansCompensationInjury message for a patient's workman's compensation
 * record, which is created when missing. It resolves the insurer, employer, group insurance and
 * claim status, and passes them with the claim, injury, date and note fields to
 * ChangeWorkmansCompensationInjury. That call returns the injury entry it touched. After the save,
 * the reply carries that entry's Id rather than the parent record's.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeWorkmansCompensationInjuryHandler : IMessageHandler<ChangeWorkmansCompensationInjury>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeWorkmansCompensationInjuryHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangeWorkmansCompensationInjury message)
        {
            // Both lookups use PatientId, so the record is keyed by the patient, and a new record
            // is tied to that patient.
            var wce = this.repository.GetById<WorkmansCompensation>(message.PatientId);
            var patientEntity = this.repository.GetById<Patient>(message.PatientId);
            if (wce == null)
            {
                wce = new WorkmansCompensation()
                {
                    Patient = patientEntity
                };
            }
            var insurer = message.InsurerId != null ? this.repository.GetById<Insurer>(message.InsurerId) : null;
            // The employer and group ids are parsed as longs, so a non-numeric value throws
            // FormatException.
            var employer = string.IsNullOrEmpty(message.PatientsEmployerId) ? null : this.repository.GetById<Employer>(long.Parse(message.PatientsEmployerId));
            var groupInsurance = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : this.repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            var claimStatus = string.IsNullOrEmpty(message.ClaimStatusId) ? null : this.repository.GetById<ClaimStatus>(message.ClaimStatusId);

            // A null WorkmansCompId is passed as null. Otherwise "-" becomes "||", so "4-9"
            // becomes "4||9".
            var workmansCompInjuryEntity = wce.ChangeWorkmansCompensationInjury(message.WorkmansCompId == null ? null : message.WorkmansCompId.Replace("-", "||"), insurer, 
                employer, groupInsurance, claimStatus, message.ClaimFiled, message.ClaimNumber, 
                message.ContactInfo, message.DateLastWorked, message.DateOfInjury, 
                message.DescOfInjury, message.DisabilityEndDate, message.DisabilityStartDate, 
                message.EffectiveDate, message.ExpirationDate, message.Notes, message.PatientsAttorney, 
                message.TypeOfAccident, message.WorkReturnAuthDate);

            // The entry changed or added is read after saving, so a new entry has its Id.
            repository.SaveChanges(wce);
            var response = new MessageResponse(message.MessageId, workmansCompInjuryEntity.Id, ResponseType.Done, null);
            this.bus.Reply(response);

        }
    }
}
