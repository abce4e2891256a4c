/*
 * Contract for handling a patient's eligibility response from an insurer and for listing the ids
 * of request batches still pending.
 */
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using System.Collections.Generic;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public interface ITransactionProcessor
    {
        void PatientEligibilityResponse(InsuredPatient patient, long insurerId);
        IEnumerable<long> GetPendingRequestBatchIds();
    }
}
