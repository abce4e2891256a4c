/*
 * Stores one piece of an eligibility transaction's response text, linked to its transaction.
 */
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EligibilityTransactionLog : Entity<long>
    {
        public virtual EligibilityTransactionEntity EligibilityTransactionEntity { get; set; }

        public virtual string Response { get; set; }
    }
}
