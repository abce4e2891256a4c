/*
 * Domain service contract that looks up an insurer's interchange receiver by the insurer's id.
 */
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public interface IEligibilityDomainService
    {
        InterchangeReceiverEntity GetInsurerInterchangeReceiver(long insurerId);
    }
}
