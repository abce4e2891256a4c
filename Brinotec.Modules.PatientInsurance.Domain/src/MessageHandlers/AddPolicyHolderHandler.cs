/*
 * Creates a policy holder record from a message. Each optional reference id is resolved through
 * the repository or left null. Only when a policy holder name is given is an entity built, its
 * optional dates copied in, and the entity saved. Every run that reaches the end sends a reply,
 * carrying either the new entity's id or an empty string when no name was given.
 */
using System;

using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPolicyHolderHandler : IMessageHandler<AddPolicyHolder>
    {
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        public AddPolicyHolderHandler(IDomainRepository repository, IBus bus)
        {
            _repository = repository;
            _bus = bus;
        }

        public void Handle(AddPolicyHolder message)
        {
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : _repository.GetById<Patient>(message.PatientId);
            // InsurerId, like CoverageTypeId below, is tested only for null, so an empty string
            // still reaches GetById, unlike the string ids checked with IsNullOrEmpty.
            var insurer = message.InsurerId == null? null : _repository.GetById<Insurer>(message.InsurerId);
            // GroupId and EmployerId are parsed with long.Parse, so a non-numeric value throws
            // FormatException and no reply is sent.
            var groupInsurance = string.IsNullOrEmpty(message.GroupId) ? null : _repository.GetById<EmployerGroupInsurance>(long.Parse(message.GroupId));
            var sex = string.IsNullOrEmpty(message.SexId) ? null : _repository.GetById<Sex>(message.SexId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : _repository.GetById<State>(message.StateId);
            var employmentStatus = string.IsNullOrEmpty(message.EmploymentStatusId) ? null : _repository.GetById<EmploymentStatus>(message.EmploymentStatusId);
            var employer = string.IsNullOrEmpty(message.EmployerId) ? null : _repository.GetById<Employer>(long.Parse(message.EmployerId));

            CoverageType coverageType = null;
            if(message.CoverageTypeId != null)
            {
                coverageType = _repository.GetById<CoverageType>(message.CoverageTypeId);
            }
            PolicyHolderEntity policyHolderEntity = null;
            // Without a policy holder name nothing is saved, and the reply below carries an empty
            // string instead of an id.
            if (!string.IsNullOrEmpty(message.PolicyHolderName))
            {
                // A non-empty Zip is cut to its first five characters, so "123456789" becomes
                // "12345"; a Zip of five characters or fewer is kept as it is.
                policyHolderEntity = new PolicyHolderEntity{NameOfPolicyHolder = message.PolicyHolderName, PatientPointer = patient, InsuranceCompany = insurer, 
                    PolicyNumber = message.PolicyNumber,CoverageType = coverageType,GroupName = groupInsurance, PolicyHoldersSex = sex, 
                    HoldersAddressStreet = message.Street, HoldersAddressCity = message.City,HoldersAddressState = state,
                HoldersAddressZip = string.IsNullOrEmpty(message.Zip) ? "" : (message.Zip.Length > 5 ? message.Zip.Substring(0,5) : message.Zip), HoldersTelephoneNumber = message.HolderPhoneNumber, HoldersEmploymentStatus = employmentStatus, Employer = employer, CardName = message.CardName};

                // Each date is copied only when the message supplies it; otherwise the entity
                // keeps whatever value it was created with.
                if (message.EffectiveDate != null)
                {
                    policyHolderEntity.EffectiveDate = (DateTime)message.EffectiveDate;
                }
                if (message.ExpirationDate != null)
                {
                    policyHolderEntity.ExpirationDate = (DateTime)message.ExpirationDate;
                }
                if (message.DateOfBirth != null)
                {
                    policyHolderEntity.DateOfBirth = (DateTime)message.DateOfBirth;
                }
   
                _repository.SaveChanges(policyHolderEntity);
            }
            // The reply is Ok even when nothing was saved, so the empty id is the only sign that
            // no policy holder was created.
            var response = new MessageResponse(message.MessageId, policyHolderEntity == null ? string.Empty : policyHolderEntity.Id.ToString(), ResponseType.Ok);     
            _bus.Reply(response);
        }
    }
}
