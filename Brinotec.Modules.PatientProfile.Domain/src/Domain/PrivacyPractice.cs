/*
 * Records whether a patient received the privacy practices notice and signed its acknowledgement,
 * with an optional reason, who entered it and optional dates. The two bool flags read false until
 * set.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class PrivacyPractice : AggregateRoot<long>
    {
        public PrivacyPractice()
        {
        }

        #region Object Properties

        public virtual bool ReceivedByPatient { get; set; }
        public virtual DateTime? ReceivedDate { get; set; }
        public virtual bool AcknowledgementSigned { get; set; }
        public virtual string Reason { get; set; }
        public virtual Person EnteredBy { get; set; }
        public virtual DateTime? DateOfEntry { get; set; }
        public virtual Patient Patient { get; set; }

        #endregion

    }
}
