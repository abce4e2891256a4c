/*
 * Handles an AddPatientGuarantor message. It loads the patient's PatientGuarantor, keyed by the
 * patient id, or creates one for the patient when none is found. When the message carries a Name,
 * a new InsurerGuarantor is built from the address fields and saved first, replacing any insurer
 * looked up by InsurerId. ChangePatientGuarantor returns an entry that receives the message's
 * eligibility periods, the guarantor is saved, and the reply carries its id.
 */
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddPatientGuarantorHandler : IMessageHandler<AddPatientGuarantor>
    {
        public AddPatientGuarantorHandler(IDomainRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;

        public void Handle(AddPatientGuarantor message)
        {
            // The guarantor record shares its key with the patient, so the patient id is used to
            // find it.
            var item = repository.GetById<PatientGuarantor>(message.PatientId);

            var pat = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Common.Models.Patient>(message.PatientId);
            if (item == null)
            {
                item = new PatientGuarantor { Patient = pat };
            }

            var guarPat = string.IsNullOrEmpty(message.GuarantorPatientId) ? null : repository.GetById<Common.Models.Patient>(message.GuarantorPatientId);
            // InsurerId is a string here and is parsed to long for the lookup; non-numeric text
            // throws.
            var insurGuar = string.IsNullOrEmpty(message.InsurerId) ? null : repository.GetById<InsurerGuarantor>(long.Parse(message.InsurerId));
            var employer = string.IsNullOrEmpty(message.EmployerId) ? null : repository.GetById<Common.Models.Employer>(long.Parse(message.EmployerId));
            var relationship = string.IsNullOrEmpty(message.RelationId) ? null : repository.GetById<Common.Models.Relationship>(message.RelationId);
            var gender = string.IsNullOrEmpty(message.GenderId) ? null : repository.GetById<Common.Models.Sex>(message.GenderId);
            var state = string.IsNullOrEmpty(message.StateId) ? null : repository.GetById<Common.Models.State>(message.StateId);
            
            // A non-empty Name creates a new guarantor insurer and overwrites the one looked up by
            // InsurerId.
            if(!string.IsNullOrEmpty(message.Name))
            {

                // The fixed keys "12" and "G" set the insurer type and type of insurer on every
                // insurer created here.
                var insurTypeRpg  = repository.GetById<Common.Models.InsurerType>("12");
                var typeIns       = repository.GetById<Common.Models.TypeOfInsurer>("G");

                insurGuar = new InsurerGuarantor
                {
                    Name        = message.Name,
                    Street      = message.Street,
                    City        = message.City,
                    Zip         = message.Zip,
                    State       = state,
                    InsurerType = insurTypeRpg,
                    TypeOfInsurer = typeIns
                };

                // Saved here, ahead of the guarantor entity that will reference it.
                repository.SaveChanges(insurGuar);
            }

            // The first argument and the last two are passed as null. The returned entry, not
            // item, is what collects the eligibility periods.
            var ent = item.ChangePatientGuarantor(null, insurGuar, employer, guarPat, gender, relationship,
                    message.ReferenceNumber, message.PoNumber, message.DateOfBirth, null, null);

            foreach (var e in message.Eligibilities)
            {
                ent.AddGuarantorEligiblity(e.StartDate, e.EndDate);
            }

            // Only item is passed to SaveChanges; the eligibility periods are reached through the
            // entry returned by ChangePatientGuarantor.
            repository.SaveChanges(item);
            var response = new MessageResponse(message.MessageId, item.Id, ResponseType.Success);

            bus.Reply(response);


        }
    }
}
