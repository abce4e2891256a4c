/*
 * Handles an AddRailroadEligible message in the same way as the Medicare handler. It creates a
 * PatientRailroadEligible for the patient and insurer, sets prefix, beneficiary and card details
 * through ChangePatientRailroad with the IPatientInsurance service, and adds each eligibility from
 * the message. It then saves, records the MBI through the SetMBI named query with source "RRE",
 * and replies with the new id. Unlike the Medicare handler, it does not update an insured-patient
 * release date. The MBI step runs after the save and is skipped for values that fail the format
 * check.
 */
using System;
using System.Text.RegularExpressions;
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
    public class AddRailroadEligibleHandler : IMessageHandler<AddRailroadEligible>
    {
        public AddRailroadEligibleHandler(IDomainRepository repository, IBus bus, IPatientInsurance service, IUnitOfWork unitOfWork)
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
        /// Supplies the NHibernate session used for the SetMBI named query.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public void Handle(AddRailroadEligible message)
        {

            var patient = string.IsNullOrEmpty(message.PatientId) ? null : repository.GetById<Common.Models.Patient>(message.PatientId);
            var insurer = message.InsurerId.HasValue ? repository.GetById<Common.Models.Insurer>(message.InsurerId) : null;

            var railroad = new Domain.PatientRailroadEligible { Patient = patient, Insurer = insurer};

            // Prefix and beneficiary stay null when their ids are empty and are passed on as null.
            var prefix = string.IsNullOrEmpty(message.PrefixId) ? null : repository.GetById<RailroadPrefix>(message.PrefixId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId)
                ? null
                : repository.GetById<RailroadBeneficiary>(message.BeneficiaryId);

            
            // Unlike the Medicare call, no manager-signature flag is passed.
            railroad.ChangePatientRailroad(service,prefix, beneficiary, message.RailroadCardCopyOnFile,
                message.DateRailroadCcWasObtained, message.RailroadName, message.RailroadNumber,
                message.PrimaryCareProvider, message.RailroadDateOfBirth);


            //Add eligibilites
            foreach (var eligibility in message.Eligibilities)
            {
                // Lookups run per eligibility entry, so each row gets its own plan, group and
                // gender.
                var plan = eligibility.PlanId.HasValue? repository.GetById<Common.Models.Insurer>(eligibility.PlanId) : null;
                // long.Parse throws on a non-numeric group id, which stops the handler before the
                // save.
                var group = string.IsNullOrEmpty(eligibility.GroupInsuranceId) ? null : repository.GetById<Brinotec.Modules.PatientInsurance.Models.EmployerGroupInsurance>(long.Parse(eligibility.GroupInsuranceId));
                var gender = string.IsNullOrEmpty(eligibility.GenderId) ? null : repository.GetById<Common.Models.Sex>(eligibility.GenderId);

                railroad.AddRailroadEligiblity(
                    plan,
                    group,
                    gender,eligibility.CoverageType, eligibility.DateOfBirth, eligibility.StartDate, eligibility.EndDate, eligibility.IdNumber, eligibility.RailroadName, eligibility.PersonCode);

            }
            
            // A single save covers the new parent together with the eligibilities added above.
            repository.SaveChanges(railroad);

            // "RRE" tags the MBI source; the Medicare handler passes "MCR" to the same query.
            SetPatientMBI(message.PatientId, message.MbiNumber, "RRE");

            var response = new MessageResponse(message.MessageId, railroad.Id, ResponseType.Success);
            bus.Reply(response);

            
        }
        /// <summary>
        /// Same steps as the Medicare handler: the MBI is checked, then SetMBI runs with the
        /// patient id as a long, the MBI and the source tag as positional parameters.
        /// </summary>
        private void SetPatientMBI(string patientId, string mbi, string source)
        {
            if (!IsMbiValid(mbi))
                return;

            //Stored procedure to set the mbi.
            var query = unitOfWork.Session.GetNamedQuery("SetMBI");
            // long.Parse is outside the try, so a non-numeric patient id throws here.
            query.SetParameter(0, long.Parse(patientId));
            query.SetParameter(1, mbi);
            query.SetParameter(2, source);
            try
            {
                // Any exception from running the query, or from ToString on a null result, is
                // caught and dropped, so the reply still goes out.
                var result = query.UniqueResult().ToString();
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Null or empty fails at once; otherwise the whole value must match the pattern.
        /// </summary>
        private bool IsMbiValid(string mbi)
        {
            if(string.IsNullOrEmpty(mbi))
                return false;

            // Same 11-character rule as the Medicare handler: letters exclude B, I, L, O, S and Z,
            // and matching is case-sensitive. For example "1AC2DE3FG45" passes, and "1ac2de3fg45"
            // fails.
            const string pattern = @"^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$";

            return Regex.IsMatch(mbi, pattern);
        }
    }
}
