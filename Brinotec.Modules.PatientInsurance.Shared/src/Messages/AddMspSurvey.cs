/*
 * Carries the short Medicare secondary payer survey, the header fields of AddMspPatient without
 * parts 1 to 6.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientInsurance.Messages
{
    /// <summary>
    /// Records a short Medicare secondary payer survey of a patient.
    /// </summary>
    [MessageDoc("For adding a Medicare Secondary Payer Survey")]
    public class AddMspSurvey : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public DateTime DateSurveyGiven { get; set; }

        /// <summary>
        /// A plain bool, so an unanswered value reads false, unlike the bool? in AddMspPatient.
        /// </summary>
        public bool IsMspPatient { get; set; }

        public string MedicareSecondaryReasonId { get; set; }

        public string WhoCompletedTheFormId { get; set; }

        public DateTime? SignatureDate { get; set; }
    }
}
