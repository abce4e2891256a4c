/*
 * Handles an AddThirdPartyLiability message. It loads the patient's ThirdPartyLiability record,
 * keyed by patient id, or creates one for the patient, then adds an injury entry through
 * ChangeDateOfThirdPartyInjury from the message's policy, party, injury and disability fields.
 * After saving, it replies with the id of the last entry in DateOfThirdPartyInjuries.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddThirdPartyLiabilityHandler : IMessageHandler<AddThirdPartyLiability>
    {
        public AddThirdPartyLiabilityHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;

        public void Handle(AddThirdPartyLiability message)
        {
           
            // The liability record shares its key with the patient, so it is fetched by the
            // patient id.
            var item = repository.GetById<ThirdPartyLiability>(message.PatientId);
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Common.Models.Patient>(message.PatientId);


            if (item == null)
            {
                item = new ThirdPartyLiability {Patient = patient};
            }


            var insurer = message.InsurerId.HasValue? repository.GetById<Common.Models.Insurer>(message.InsurerId): null;
            // The group id string is parsed to long; non-numeric text throws before anything is
            // saved.
            var group = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(message.GroupInsuranceId));
            // The leading argument is null. The insurer and group were looked up above, and every
            // other value comes straight from the message.
            item.ChangeDateOfThirdPartyInjury(null, message.DateOfInjury, insurer, message.PolicyNumber, message.EffectiveDate, message.EndingDate,
                group, message.ResponsiblePartyName, message.ResponsiblePartySsn, message.PatientsAttorney, message.CauseOfInjury,
                message.DescriptionOfInjury, message.Notes,message.ClaimNumber,message.DateLastWorked,message.DisabilityStartDate,message.DisabilityEndDate,
                message.WorkReturnAuthDate, message.ContactInfo);

           
            repository.SaveChanges(item);
           
            // The new entry is picked by position, so this relies on the change method appending
            // to the end of DateOfThirdPartyInjuries.
            var item2 = item.DateOfThirdPartyInjuries.LastOrDefault();

            var response = new MessageResponse(message.MessageId, item2.Id, ResponseType.Success);

            bus.Reply(response);
        }
    }
}
