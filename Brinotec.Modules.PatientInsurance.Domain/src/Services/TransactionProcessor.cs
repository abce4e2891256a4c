/*
 * Saves a patient's eligibility response only when some interchange receiver is linked to the
 * insurer, and lists the ids of batch requests that are still pending.
 */
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public class TransactionProcessor : ITransactionProcessor
    {
        private readonly IQueryRepository queryRepository;
        private readonly IDomainRepository repository;
        private readonly RequestContext context;

        public TransactionProcessor(IDomainRepository repository,
                                    IQueryRepository queryRepository,
                                    RequestContext context)
        {
            this.queryRepository = queryRepository;
            this.repository = repository;
            this.context = context;
        }

        public void PatientEligibilityResponse(InsuredPatient patient, long insurerId)
        {
            var systemUser = repository.GetById<Person>(context.User.ToString());

            var location = repository.GetById<EligibilityLocationEntity>(context.Facility);
            var insurer = repository.GetById<Insurer>(insurerId);
            // Uses the same receiver lookup as
            // EligibilityDomainService.GetInsurerInterchangeReceiver.
            var informationSource = this.GetInsurerInformationSource(insurerId);

            // if the response has nowhere to go, drop it off.
            if (informationSource == null)
            {
                return;
            }

            // Reached only when a receiver exists for the insurer.
            repository.SaveChanges(patient);
        }

        private InterchangeReceiverEntity GetInsurerInformationSource(long insurerId)
        {
            return
                queryRepository.Query<InterchangeReceiverEntity>().Where(
                    x => x.InterchangeReceiverInsurances.FirstOrDefault(y => y.Insurer.ID == insurerId) != null).
                    FirstOrDefault();
        }

        public IEnumerable<long> GetPendingRequestBatchIds()
        {
            // Matches Status exactly against the upper-case string PENDING, and the query runs
            // only when the caller enumerates it.
            return
                queryRepository.Query<EligibilityBenefitsBatchRequestEntity>().Where(x => x.Status == "PENDING")
                    .Select(x => x.Id);
        }
    }
}
