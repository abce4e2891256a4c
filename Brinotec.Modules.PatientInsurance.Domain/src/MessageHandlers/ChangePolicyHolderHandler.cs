/*
 * Handles a ChangePolicyHolder message by loading an existing policy holder and replacing its
 * details. Each id in the message is resolved to its entity, or to null when absent. The name,
 * address, phone, dates and resolved entities are passed to ChangePolicyHolder, the holder is
 * saved, and the reply is Done with no Id.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePolicyHolderHandler : IMessageHandler<ChangePolicyHolder>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public ChangePolicyHolderHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(ChangePolicyHolder message)
        {
            // The policy holder is only looked up, never created here, and it is used without a
            // null check below, so the message must name an existing holder.
            var phe = string.IsNullOrEmpty(message.PolicyHolderId) ? null : this._repository.GetById<PolicyHolderEntity>(long.Parse(message.PolicyHolderId));
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : this._repository.GetById<Patient>(message.PatientId);
            var insurer = message.InsurerId != null ? this._repository.GetById<Insurer>(message.InsurerId) : null;
            // The policy holder, group and employer ids are parsed as longs, so a non-numeric
            // value throws FormatException. The other lookups take the id string as given.
            var groupInsurance = string.IsNullOrEmpty(message.GroupId) ? null : this._repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupId));
            var sex = string.IsNullOrEmpty(message.SexId) ? null : this._repository.GetById<Sex>(message.SexId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : this._repository.GetById<State>(message.StateId);
            var empStatus = string.IsNullOrEmpty(message.EmploymentStatusId) ? null : this._repository.GetById<EmploymentStatus>(message.EmploymentStatusId);
            var employer = string.IsNullOrEmpty(message.EmployerId) ? null : this._repository.GetById<Employer>(long.Parse(message.EmployerId));

            // Coverage type is tested only for null, not for empty, so an empty string still
            // reaches GetById.
            CoverageType coverageType = null;
            if (message.CoverageTypeId != null)
            {
                 coverageType = this._repository.GetById<CoverageType>(message.CoverageTypeId);
            }
            phe.ChangePolicyHolder(message.PolicyHolderName, patient, insurer, message.PolicyNumber, coverageType, 
                groupInsurance, sex, message.Street, message.City, state, message.Zip, message.HolderPhoneNumber,
                empStatus, employer, message.EffectiveDate, message.ExpirationDate, message.DateOfBirth, message.CardName);
            this._repository.SaveChanges(phe);
            // The reply carries null as its Id, since the caller already holds the policy holder's
            // id.
            var response = new MessageResponse(message.MessageId, null, ResponseType.Done, null);
            this._bus.Reply(response);
        }
    }
}
