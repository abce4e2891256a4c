/*
 * Finds an interchange receiver that has an insurance entry for the given insurer id, or null when
 * none does.
 */
using System.Linq;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public class EligibilityDomainService : IEligibilityDomainService
    {
        private readonly IQueryRepository queryRepository;

        public EligibilityDomainService(IQueryRepository queryRepository)
        {
            this.queryRepository = queryRepository;
        }

        public InterchangeReceiverEntity GetInsurerInterchangeReceiver(long insurerId)
        {
            // No ordering is applied, so when several receivers match, which one returns depends
            // on the query source.
            return queryRepository.Query<InterchangeReceiverEntity>().Where(x => x.InterchangeReceiverInsurances.FirstOrDefault(y => y.Insurer.ID == insurerId) != null).FirstOrDefault();
        }
    }
}
