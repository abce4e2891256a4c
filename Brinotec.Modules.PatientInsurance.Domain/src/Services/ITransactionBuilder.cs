/*
 * Contract for turning eligibility transactions for one receiver into X12 text.
 */
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using System.Collections.Generic;

namespace Brinotec.Modules.PatientInsurance.Domain.Services
{
    public interface ITransactionBuilder
    {
        void Build( InterchangeReceiverEntity interchangeReceiverEntity, IList<EligibilityTransactionEntity> transactions, TransactionMode mode);
        /// <summary>
        /// Build returns nothing, so this is the interface's only way to get text out.
        /// </summary>
        string GetX12String(bool addwhiteSpace = false);

    }
}
