/*
 * Component holding a restricted health information text and its RhiStatus, with one group of
 * fields per stage: pending, approved, not approved, revoked and Eie. Each stage has a nullable
 * date where it keeps one, the official's name as text for approved, not approved and revoked, and
 * the Person and time of the last entry or update. Status is stored on its own, so nothing here
 * ties it to which stage fields are filled.
 */
using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The restricted health information (RHI) of a patient: its status and, for each stage, the date, the
    /// official and who entered it.
    /// </summary>
    public class RestrictedHealthInformation : IModelComponent
    {
        public string Rhi { get; set; }

        public RhiStatus Status { get; set; }

        public DateTime? PendingDate { get; set; }

        public Person PendingEnteredupdatedBy { get; set; }

        public DateTime? PendingEnteredupdatedDate { get; set; }

        public DateTime? ApprovedDate { get; set; }

        public string ApprovingOfficial { get; set; }

        public Person ApprovalEnteredupdatedBy { get; set; }

        public DateTime? ApprovalEnteredupdatedDate { get; set; }

        public DateTime? NotApprovedDate { get; set; }

        public string NotApprovedOfficial { get; set; }

        public Person NotApprovedEnteredUpdatedBy { get; set; }

        public DateTime? NotApprovedEnteredUpdatedDate { get; set; }

        public DateTime? RevokedDate { get; set; }

        public string RevokedOfficial { get; set; }

        public Person RevokeEnteredupdatedBy { get; set; }

        public DateTime? RevokeEnteredupdatedDate { get; set; }

        public Person EieEnteredupdatedBy { get; set; }

        public DateTime? EieEnteredupdatedDate { get; set; }
    }
}
