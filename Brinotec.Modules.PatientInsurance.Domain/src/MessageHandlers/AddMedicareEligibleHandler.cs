/*
 * Handles an AddMedicareEligible message by creating a PatientMedicareEligible for the patient and
 * insurer and setting its Medicare details through ChangePatientMedicare, with the
 * IPatientInsurance service passed in. It then adds one eligibility per message entry, updates the
 * insured patient's release date, saves both entities, records the MBI through the SetMBI named
 * query, and replies with the new id. The named query runs on the session from the injected unit
 * of work, while entities go through the repository. The MBI step comes after the saves and is
 * skipped when the value fails the format check.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Services;
using NHibernate;

namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class AddMedicareEligibleHandler : IMessageHandler<AddMedicareEligible>
    {
        public AddMedicareEligibleHandler(IDomainRepository repository, IBus bus, IPatientInsurance service, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
            this.unitOfWork = unitOfWork;
        }

        private readonly Infrastructure.Repository.IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance service;
        /// <summary>
        /// Supplies the NHibernate session used to run the SetMBI named query.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public void Handle(AddMedicareEligible message)
        {

            var patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Brinotec.Common.Models.Patient>(message.PatientId);
            var insurer = message.InsurerId.HasValue ? repository.GetById<Common.Models.Insurer>(message.InsurerId) : null;

            var medicare = new Domain.PatientMedicareEligible { Patient = patient, Insurer = insurer };

            var suffix = string.IsNullOrEmpty(message.SuffixId) ? null : repository.GetById<Models.MedicareSuffix>(message.SuffixId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId) ? null : repository.GetById<Models.MedicareBeneficiary>(message.BeneficiaryId);

            
            
            // The service is handed to the entity for its own use, and suffix and beneficiary may
            // be null when their ids were empty.
            medicare.ChangePatientMedicare(service, suffix, beneficiary, message.MedicareCardCopyOnFile,
                message.DateMedicareCcWasObtained, message.MedicareName, message.MedicareNumber,
                message.PrimaryCareProvider, message.MedicareDateOfBirth, message.MgrSigObtained);


            //Add eligibilites
            foreach (var e in message.Eligibilities)
            {
                // Lookups run once per eligibility entry, so each row can carry its own plan,
                // group and gender.
                var plan = e.PlanId.HasValue? repository.GetById<Common.Models.Insurer>(e.PlanId) : null;
                // long.Parse throws on a non-numeric group id, which stops the handler before
                // either save.
                var group = string.IsNullOrEmpty(e.GroupInsuranceId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(e.GroupInsuranceId));
                var gender = string.IsNullOrEmpty(e.GenderId) ? null : repository.GetById<Common.Models.Sex>(e.GenderId);

                medicare.AddMedicareEligiblity(
                    plan,
                    group,
                    gender, e.CoverageType, e.DateOfBirth, e.StartDate, e.EndDate, e.IdNumber,e.MedicareName, e.PersonCode);

            }

            // The insured-patient record is looked up with the same PatientId as the patient, and
            // its release date comes from MedReleaseDate.
            var insuredPat = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Domain.InsuredPatient>(message.PatientId);
            insuredPat.UpdateReleaseDate(message.MedReleaseDate);
            // The insured patient is saved first, then the Medicare entity with its eligibilities.
            repository.SaveChanges(insuredPat);
            repository.SaveChanges(medicare);

            // "MCR" tags where the MBI came from; the railroad handler passes "RRE" to the same
            // query.
            SetPatientMBI(message.PatientId, message.MbiNumber,"MCR");

            var response = new MessageResponse(message.MessageId, medicare.Id, ResponseType.Success);
            bus.Reply(response);
        }

        /// <summary>
        /// Runs the SetMBI named query with three positional parameters: the patient id as a long,
        /// the MBI and the source tag. It returns early for an invalid MBI, so no query runs.
        /// </summary>
        private void SetPatientMBI(string patientId, string mbi, string source)
        {
            if (!IsMbiValid(mbi))
                return;
            
            //Stored procedure to set the mbi.
            var query = unitOfWork.Session.GetNamedQuery("SetMBI");
            // The patient id must be numeric here; long.Parse sits outside the try, so its
            // exception is not caught.
            query.SetParameter(0, long.Parse(patientId));
            query.SetParameter(1, mbi);
            query.SetParameter(2, source);
            try
            {
                // UniqueResult executes the query. Any exception from it, or from ToString on a
                // null result, is caught and dropped, so the reply is still sent.
                var result = query.UniqueResult().ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null or empty fails at once; otherwise the whole value must match the pattern.
        /// </summary>
        private bool IsMbiValid(string mbi)
        {
            if (string.IsNullOrEmpty(mbi))
                return false;

            // The value must be 11 characters. Position 1 is a digit 1-9; positions 4, 7, 10 and
            // 11 are digits; positions 2, 5, 8 and 9 are letters; positions 3 and 6 may be a digit
            // or a letter. The letter set leaves out B, I, L, O, S and Z, and matching is
            // case-sensitive. For example "1AC2DE3FG45" passes, while "1BC2DE3FG45" fails on the
            // B.
            const string pattern = @"^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$";

            return System.Text.RegularExpressions.Regex.IsMatch(mbi, pattern);
        }
    }
}
