/*
 * Handles ChangePatientGuarantor by replacing or setting a patient's guarantor. It loads the
 * patient's guarantor aggregate, creating an unsaved one tied to the patient when none is found,
 * and resolves the referenced patient, employer, relationship, sex and state. When GuarantorId is
 * given, the existing guarantor entry is removed first. When a Name is supplied, a new
 * InsurerGuarantor is built and saved, taking the place of any insurer looked up by InsurerId. The
 * aggregate then records the guarantor details and is saved, and the reply carries its id.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using System;
using System.Linq;

#region

#endregion

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePatientGuarantorHandler : IMessageHandler<ChangePatientGuarantor>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangePatientGuarantorHandler(IDomainRepository repository
                                           , IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(ChangePatientGuarantor message)
        {
            // The same PatientId loads both the guarantor aggregate and the plain patient; the
            // plain patient is used only when the aggregate has to be created.
            var patient = this.repository.GetById<PatientGuarantor>(message.PatientId);
            var currentPatient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Common.Models.Patient>(message.PatientId);
            if (patient == null)
            {
                patient = new PatientGuarantor()
                {
                    Patient = currentPatient
                };
            }
            var guarantorPatient = string.IsNullOrEmpty(message.GuarantorPatientId) ? null : repository.GetById<Common.Models.Patient>(message.GuarantorPatientId);
            var insurerGuarantor = string.IsNullOrEmpty(message.InsurerId) ? null : repository.GetById<InsurerGuarantor>(long.Parse(message.InsurerId));
            var employer = string.IsNullOrEmpty(message.EmployerId) ? null : repository.GetById<Common.Models.Employer>(long.Parse(message.EmployerId));
            var relationship = string.IsNullOrEmpty(message.RelationId) ? null : repository.GetById<Common.Models.Relationship>(message.RelationId);
            var sex = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Common.Models.Sex>(message.GenderId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.GetById<Common.Models.State>(message.StateId);

            // The old entry is removed and saved in its own step before the new details are
            // applied; its id uses "||" where the message has "-", so "3-9" becomes "3||9".
            if (!string.IsNullOrEmpty(message.GuarantorId))
            {
                patient.RemovePatientGuarantor(message.GuarantorId.Replace("-", "||"));
                repository.SaveChanges(patient);
            }

            // A non-empty Name means a new guarantor insurer with fixed insurer type and
            // type-of-insurer ids. It is saved by itself before the patient refers to it, and it
            // replaces the insurer found from InsurerId.
            if (!string.IsNullOrEmpty(message.Name))
            {
                var insurerType = repository.GetById<Common.Models.InsurerType>("12");
                var type = repository.GetById<Common.Models.TypeOfInsurer>("G");
                insurerGuarantor = new InsurerGuarantor()
                {
                    Name = message.Name,
                    Street = message.Street,
                    City = message.City,
                    Zip = message.Zip,
                    State = state,
                    InsurerType = insurerType,
                    TypeOfInsurer = type
                };
                repository.SaveChanges(insurerGuarantor);
            }

            // GuarantorId is passed in its "||" key form, or as null when the message has none.
            patient.ChangePatientGuarantor(string.IsNullOrEmpty(message.GuarantorId) ? null: message.GuarantorId.Replace("-", "||"), insurerGuarantor, employer, guarantorPatient, sex, relationship, message.ReferenceNumber, message.PoNumber, message.DateOfBirth);
            repository.SaveChanges(patient);

            var response = new MessageResponse(message.MessageId, patient.Id,  ResponseType.Ok);
            bus.Reply(response);
        }
    }
}
