using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// Whether the patient received and acknowledged the notice of privacy practices.
    /// </summary>
    public class NoticeOfPrivacyPractices : IModelComponent
    {
        public bool ReceivedByPatient { get; set; }

        public bool AcknowledgementSigned { get; set; }

        public DateTime? ReceivedDate { get; set; }

        public string Reason { get; set; }

        public DateTime? PrivacyAct { get; set; }
    }
}
