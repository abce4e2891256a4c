/*
 * Holds one response to an eligibility batch request. It carries the same status, mode, location,
 * receiver and transaction fields as the request and links back to it through Parent.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EligibilityBenefitsBatchResponseEntity : Entity<long>
    {
        [UsedImplicitly]
        public virtual EligibilityBenefitsBatchRequestEntity Parent { get; set; }

        /// <summary>
        /// The constructor is protected, so outside code cannot create a response with new. It only
        /// creates the transaction list.
        /// </summary>
        protected EligibilityBenefitsBatchResponseEntity()
        {
            EligibilityBenefitTransactions = new List<EligibilityTransactionEntity>();
        }
        public virtual string Status { get; set; }

        public virtual string Mode { get; set; }

        public virtual EligibilityLocationEntity Location { get; set; }

        public virtual int TransactionId { get; set; }

        public virtual string Type { get; set; }

        public virtual InterchangeReceiverEntity InterchangeReceiverEntity { get; set; }

        public virtual IList<EligibilityTransactionEntity> EligibilityBenefitTransactions { get; set; }
    }
}
