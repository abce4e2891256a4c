using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    /// <summary>
    /// A message for handling the updating of patient health record numbers
    /// </summary>
    [MessageDoc("For Modifying Patient's Health Record Number")]
    public class RecordHealthRecordNumber : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }
        public string PatientId { get; set; }
        public string FacilityId { get; set; }
        public string RecordNumber { get; set; }
        public string RecordDispositionId { get; set; }
        public string StatusId { get; set; }
        /// <summary>
        /// Nullable, so a record that was never inactivated or deleted can carry no date at all.
        /// </summary>
        public DateTime? DateInactivatedDeleted { get; set; }
    }
}
