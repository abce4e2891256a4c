/*
 * Handles an AddMedicaidEligible message by building a new PatientMedicaidEligible from the
 * message fields, saving it, and replying on the bus with the new record's id. Each reference
 * field (patient, sex, relationship, state, insurer, plan, group) is loaded from the repository
 * when its id is present and left null when it is not. The eligibility rows are added to the
 * entity before the single save.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddMedicaidEligibleHandler : IMessageHandler<AddMedicaidEligible>
    {
        public AddMedicaidEligibleHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;

        public void Handle(AddMedicaidEligible message)
        {
            
            var med = new Domain.PatientMedicaidEligible();
            // A null or empty string id gives null without a repository call, so the matching
            // entity field stays unset.
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.LoadById<Brinotec.Common.Models.Patient>(message.PatientId);

            var sex = string.IsNullOrEmpty(message.SexOfInsuredId) ? null : repository.LoadById<Brinotec.Common.Models.Sex>(message.SexOfInsuredId);
            var rel = string.IsNullOrEmpty(message.RelationshipToInsuredId) ? null : repository.LoadById<Brinotec.Common.Models.Relationship>(message.RelationshipToInsuredId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.LoadById<Brinotec.Common.Models.State>(message.StateId);
            // InsurerId and PlanId are nullable values tested with HasValue rather than strings,
            // and the plan is loaded as an Insurer.
            var insurer = message.InsurerId.HasValue ? repository.LoadById<Brinotec.Common.Models.Insurer>(message.InsurerId) : null;
            var plan = message.PlanId.HasValue ? repository.LoadById<Common.Models.Insurer>(message.PlanId) : null;
            // The group id arrives as a string but is looked up as a long, so "42" loads group 42;
            // Convert.ToInt64 throws on non-numeric text before anything is saved.
            var group = string.IsNullOrEmpty(message.GroupInsuranceId) ? null : repository.LoadById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(Convert.ToInt64(message.GroupInsuranceId));

            med.Patient = patient;
            // The filing date is kept only when CardOnFile is true; otherwise it is set to null
            // even if the message carried a date.
            med.CardFilingDate = message.CardOnFile ? message.CardFilingDate : null;
            med.CardOnFile = message.CardOnFile;
            // Set from the server's current date with a zero time part, not from the message.
            med.DateOfLastUpdate = DateTime.Today;
            med.GroupInsurance = group;
            med.InsuredName = message.InsuredName;
            med.Insurer = insurer;
            med.MedicaidDateOfBirth = message.MedicaidDateOfBirth;
            med.MedicaidName = message.MedicaidName;
            med.MedicaidNumber = message.MedicaidNumber;
            med.Plan = plan;
            med.PrimaryCareProvider = message.PrimaryCareProvider;
            med.RateCode = message.RateCode;
            med.RelationshipToInsured = rel;
            med.SexOfInsured = sex;
            med.State = state;

            foreach (var e in message.Eligibilities)
            {
                med.AddMedicaidEligiblity(e.CoverageType, e.StartDate, e.EndDate);
            }

            repository.SaveChanges(med);

            // The reply is tied to the request through MessageId and carries the entity id as a
            // string, read after SaveChanges.
            var response = new MessageResponse(message.MessageId, med.Id.ToString(), ResponseType.Success);
            bus.Reply(response);
        }
    }
}
