/*
 * Handles a ChangeRailroadEligible message the same way the Medicare handler does, but for
 * railroad coverage. It loads the record by RailroadId or builds one for the message's patient and
 * insurer, resolves the prefix and beneficiary lookups, and applies the card fields through
 * ChangePatientRailroad. It then saves the record, writes the MBI through the "SetMBI" named query
 * tagged "RRE", and replies Done with the record's Id. There is no release-date step here.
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
    public class ChangePatientRailroadEligibleHandler : IMessageHandler<ChangeRailroadEligible>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance service;
        private readonly IUnitOfWork unitOfWork;

        public ChangePatientRailroadEligibleHandler(IDomainRepository repository, IBus bus, IPatientInsurance service, IUnitOfWork unitOfWork)
        {
            this.repository = repository;
            this.bus = bus;
            this.service = service;
            this.unitOfWork = unitOfWork;
        }

        public void Handle(ChangeRailroadEligible message)
        {
            var pre = this.repository.GetById<PatientRailroadEligible>(message.RailroadId);

            if (pre == null)
            {
                // The patient and insurer are looked up only when a new record has to be built; an
                // existing record keeps the ones it has.
                var patient = string.IsNullOrEmpty(message.PatientId) ? null : this.repository.GetById<Patient>(message.PatientId);
                var insurer = message.InsurerId != null ? this.repository.GetById<Insurer>(message.InsurerId) : null;
                pre = new PatientRailroadEligible()
                {
                    Patient = patient,
                    Insurer = insurer
                };
            }
            var prefix = string.IsNullOrEmpty(message.PrefixId) ? null : this.repository.GetById<RailroadPrefix>(message.PrefixId);
            var beneficiary = string.IsNullOrEmpty(message.BeneficiaryId) ? null : this.repository.GetById<RailroadBeneficiary>(message.BeneficiaryId);
            
            pre.ChangePatientRailroad(service, prefix, beneficiary, message.RailroadCardCopyOnFile,
                                      message.DateRailroadCcWasObtained, message.RailroadName, message.RailroadNumber,
                                      message.PrimaryCareProvider, message.RailroadDateOfBirth);

            // The record is saved before the MBI write, and its Id is read after the save for the
            // reply.
            this.repository.SaveChanges(pre);
            this.SetPatientMBI(message.PatientId, message.MbiNumber, "RRE");
                                      
            var response = new MessageResponse(message.MessageId, pre.Id, ResponseType.Done, null);
            bus.Reply(response);
        }

        private void SetPatientMBI(string patientId, string mbi, string source)
        {
            // The write is skipped when the MBI is empty or malformed. When it runs, patientId
            // must parse as a long.
            if (this.IsMbiValid(mbi))
            {
                // The query takes the same three positional parameters as in the Medicare handler:
                // patient id, MBI and source.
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

            // This is the same eleven-character rule as the Medicare handler: 1–9 first; digits at
            // 4, 7, 10 and 11; letters other than B, I, L, O, S and Z at 2, 5, 8 and 9; a letter
            // or digit at 3 and 6. For example, 1EG4TE5MK73 passes.
            var pattern =
                "^[1-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][0-9ACDEFGHJKMNPQRTUVWXY][0-9][ACDEFGHJKMNPQRTUVWXY][ACDEFGHJKMNPQRTUVWXY][0-9][0-9]$";

            return Regex.IsMatch(mbi, pattern);
        }
    }
 }
