using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Records the date a patient assigned his benefits, released his information, or both.
    /// </summary>
    [MessageDoc("For adding an Assignment of Benefits or Release of Information date")]
    public class AddAobRoi : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime? AobDate { get; set; }

        public DateTime? RoiDate { get; set; }
    }
}
