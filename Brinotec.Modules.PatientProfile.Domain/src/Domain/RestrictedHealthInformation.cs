/*
 * Records a patient's restricted health information status and the reason for it. For the pending,
 * approved, not-approved and revoked stages, it keeps a date and who entered or updated it and
 * when. The approved, not-approved and revoked stages also name an official. The Eie stage keeps
 * only the entering person and time.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class RestrictedHealthInformation : AggregateRoot<long>
    {
        public virtual Patient Patient { get; set; }
        public virtual RhiStatus Status { get; set; }
        public virtual string ReasonForRhi { get; set; }
        /// <summary>
        /// These DateTime members are not nullable, so a stage that never happened holds
        /// default(DateTime) unless it is set.
        /// </summary>
        public virtual DateTime PendingDate { get; set; }
        public virtual Person PendingEnterdUpdatedBy { get; set; }
        public virtual DateTime PendingEnterdUpdatedDate { get; set; }
        public virtual DateTime ApprovedDate { get; set; }
        public virtual string ApprovedOfficial { get; set; }
        public virtual Person ApprovedEnterdUpdatedBy { get; set; }
        public virtual DateTime ApprovedEnterdUpdatedDate { get; set; }
        public virtual DateTime NotApprovedDate { get; set; }
        public virtual string NotApprovedOfficial { get; set; }
        public virtual Person NotApprovedEnterdUpdatedBy { get; set; }
        public virtual DateTime NotApprovedEnterdUpdatedDate { get; set; }
        public virtual DateTime RevokedDate { get; set; }
        public virtual string RevokedOfficial { get; set; }
        public virtual Person RevokedEnterdUpdatedBy { get; set; }
        public virtual DateTime RevokedEnterdUpdatedDate { get; set; }
        public virtual Person EieEnterdUpdatedBy { get; set; }
        public virtual DateTime EieEnterdUpdatedDate { get; set; }

    }
}
