/*
 * Describes a batch of eligibility and benefit requests: status, mode, type and transaction id,
 * the location and interchange receiver used, the transactions in the batch and the responses to
 * it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class EligibilityBenefitsBatchRequestEntity : AggregateRoot<long>
    {
        public EligibilityBenefitsBatchRequestEntity()
        {
            EligibilityBenefitTransactions = new List<EligibilityTransactionEntity>();
        }
        public virtual string Status { get; set; }

        public virtual string Mode { get; set; }

        public virtual EligibilityLocationEntity Location { get; set; }

        public virtual int TransactionId { get; set; }

        public virtual string Type { get; set; }

        public virtual InterchangeReceiverEntity InterchangeReceiverEntity { get; set; }

        /// <summary>
        /// Created empty by the constructor. EligibilityBenefitsBatchResponses is not set there and
        /// stays null until it is assigned.
        /// </summary>
        public virtual IList<EligibilityTransactionEntity> EligibilityBenefitTransactions { get; set; }

        public virtual IList<EligibilityBenefitsBatchResponseEntity> EligibilityBenefitsBatchResponses { get; set; }
    }
}
