/*
 * Message setting the patient's death details: date of death, certificate number, preliminary
 * cause and date, state of death and underlying cause.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Death Information")]
    public class ChangePatientDeathInfo : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        /// <summary>
        /// DateOfDeath is nullable but PreliminaryDateOfDeath is not, so the latter arrives as
        /// DateTime.MinValue when it is omitted.
        /// </summary>
        public DateTime? DateOfDeath { get; set; }

        public string DeathCertificateNo { get; set; }

        public string PreliminaryCauseOfDeath { get; set; }

        public DateTime PreliminaryDateOfDeath { get; set; }

        public string StateOfDeathId { get; set; }

        public string UnderlyingCauseOfDeathId { get; set; }
    }
}
