/*
 * Maps a payer id and receiver name to an Insurer under one interchange receiver.
 */
using JetBrains.Annotations;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class InterchangeReceiverInsuranceEntity : Entity<long>
    {
        public virtual string PayerId { get; set; }

        public virtual string ReceiverName { get; set; }

        public virtual Insurer Insurer { get; set; }

        public virtual InterchangeReceiverEntity InterchangeReceiverEntity { get; set; }
    }
}
