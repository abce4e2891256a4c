using Brinotec.Common;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.Scheduling.Messages
{
    /// <summary>
    /// Each letter id is a plain string, so nothing here checks GUID format or rejects null.
    /// ClinicId picks the clinic whose letters change.
    /// </summary>
    [MessageDoc(@"For Modifying an Letters for Clinic")]
    public class ChangeClinicLetters
        : IMessage
    {
        public string MessageId { get; set; }
        //
        // Id of Clinic for which you want to change Letters. 
        // 
        public string ClinicId { get; set; }
        
        ///
        /// GUID of Pre Appointment Letter
        public string PreAppointmentLetterId { get; set; }

        /// 
        /// GUID of No Show Letter
        public string NoShowLetterId { get; set; }

        /// 
        /// GUID of Clinic Cancellation Letter
        public string ClinicCancellationLetterId { get; set; }

        /// 
        /// GUID of appointment Cancellation Letter
        public string AppointmentCancellationLetterId { get; set; }
    }
}
