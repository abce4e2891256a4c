using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Removes a patient's category sequence of an effective date.
    /// </summary>
    [MessageDoc("For removing an Insurance Sequence")]
    public class RemoveCategorySequence : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime EffectiveDateOfPriority { get; set; }

        public string CategoryId { get; set; }
    }
}
