/*
 * Holds the sender and receiver identifiers and application codes for one clearinghouse, along
 * with the insurances reached through that receiver.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class InterchangeReceiverEntity : Entity<long>
    {
        public InterchangeReceiverEntity()
        {
            InterchangeReceiverInsurances = new List<InterchangeReceiverInsuranceEntity>();
        }
        public virtual string Clearinghouse { get; set; }

        public virtual string InterchangeSenderId { get; set; }

        /// <summary>
        /// The name is used as spelled, so mappings and queries must use this exact spelling.
        /// </summary>
        public virtual string IntercahngeReceiverId { get; set; }

        public virtual string ApplicationSenderCode { get; set; }

        public virtual string ApplicationReceiverCode { get; set; }

        public virtual IList<InterchangeReceiverInsuranceEntity> InterchangeReceiverInsurances { get; set; }
    }
}
