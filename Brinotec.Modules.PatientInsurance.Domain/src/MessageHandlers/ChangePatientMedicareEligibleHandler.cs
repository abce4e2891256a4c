/*
 * Handles a ChangeMedicareEligible message by updating or creating a patient's Medicare
 * eligibility record. The record is loaded by MedicareId, or built new and tied to the message's
 * patient and insurer. The suffix and beneficiary lookups are resolved and passed, with the card
 * fields, to ChangePatientMedicare. The handler then saves a changed medical release date on the
 * insured patient, saves the eligibility record, and writes the MBI through a named query on the
 * unit of work's session with source "MCR". Last, it replies Done with the record's Id.
 */
using System;
using System.Text.RegularExpressions;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Common.Models;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangePatientMedicareEligibleHandler : IMessageHandler<ChangeMedicareEligible>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance service;
        private readonly IUnitOfWork unitOfWork;

        public ChangePatientMedicareEligibleHandler(IDomainRepository repository, IBus bus, IPatientInsurance service, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
            this.unitOfWork = unitOfWork;
        }

        public void Handle(ChangeMedicareEligible message)
        {
            var pme = this.repository.GetById<PatientMedicareEligible>(message.MedicareId);

            // The patient is read as InsuredPatient only to compare and update its release date; a
            // newly built eligibility record gets its own Patient lookup below.
            var patient = string.IsNullOrEmpty(message.PatientId) ? null : this.repository.GetById<InsuredPatient>(message.PatientId);

            if (pme == null)
            {
                var insurer = message.InsurerId != null ? this.repository.GetById<Insurer>(message.InsurerId) : null;
                var pte = string.IsNullOrEmpty(message.PatientId) ? null : this.repository.GetById<Patient>(message.PatientId);
                pme = new PatientMedicareEligible()
                {
                    Patient = pte,
                    Insurer = insurer
                };
            }
            var suffix = string.IsNullOrEmpty(message.SuffixId) ? null : this.repository.GetById<MedicareSuffix>(message.SuffixId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId) ? null : this.repository.GetById<MedicareBeneficiary>(message.BeneficiaryId);
            pme.ChangePatientMedicare(service, suffix, beneficiary, message.MedicareCardCopyOnFile,
                                      message.DateMedicareCcWasObtained, message.MedicareName, message.MedicareNumber,
                                      message.PrimaryCareProvider, message.MedicareDateOfBirth, message.MgrSigObtained);

            // The patient is written only when the release date differs, and it is saved before
            // the eligibility record.
            if (patient != null && patient.MedReleaseDate != message.MedReleaseDate)
            {
                patient.UpdateReleaseDate(message.MedReleaseDate);
                repository.SaveChanges(patient);
            }
            
            this.repository.SaveChanges(pme);
            this.SetPatientMBI(message.PatientId, message.MbiNumber, "MCR");
            
            // pme.Id is read after SaveChanges, so a record built above is already saved when its
            // Id goes into the reply.
            var response = new MessageResponse(message.MessageId, pme.Id, ResponseType.Done, null);
            bus.Reply(response);
        }

        private void SetPatientMBI(string patientId, string mbi, string source)
        {
            // Nothing is written when the MBI is empty or fails the pattern. When it passes,
            // patientId must parse as a long, or long.Parse throws before the query runs.
            if (this.IsMbiValid(mbi))
            {
                // The positional parameters are: 0, the numeric patient id; 1, the MBI; 2, the
                // source code given by the caller.
                var query = unitOfWork.Session.GetNamedQuery("SetMBI");
                query.SetParameter(0, long.Parse(patientId));
                query.SetParameter(1, mbi);
                query.SetParameter(2, source);
                try
                {
                    query.UniqueResult().ToString();
                }
                catch (Exception e)
                {
                }
            }
        }

        private bool IsMbiValid(string mbi)
        {
            if (string.IsNullOrEmpty(mbi))
                return false;

            // The pattern takes eleven upper-case characters with no separators. Position 1 is
            // 1–9. Positions 4, 7, 10 and 11 are digits. Positions 2, 5, 8 and 9 are letters from
            // a set that leaves out B, I, L, O, S and Z. Positions 3 and 6 take such a letter or a
            // digit. Example: 1EG4TE5MK73 matches, while 1EG4-TE5-MK73 and 1eg4te5mk73 do not.
            var pattern =
                "^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$";

            return Regex.IsMatch(mbi, pattern);
        }


    }
}
