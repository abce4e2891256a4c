/*
 * A plain message for changing a patient's veteran and VA service details. Five of its six flags
 * and dates are nullable, so an unset value stays null rather than false or a default date.
 * ServiceConnected is a plain bool and reads as false when unset.
 */
using System;
using Brinotec.Common.Messages;

namespace Brinotec.Modules.PatientProfile.Messages
{
    [MessageDoc("For Modifying Patient's Sogi Info")]
    public class ChangePatientSogiInformation : IMessage, IPatientMessage
    {
        public string MessageId { get; set; }

        public string PatientId { get; set; }

        public bool? IsVeteran { get; set; }

        public string ClaimNumber { get; set; }

        public bool ServiceConnected { get; set; }

        public string VietnamServiceIndicatedId { get; set; }

        public string ServiceBranchId { get; set; }

        public DateTime? ServiceEntryDate { get; set; }

        public DateTime? ServiceSeparationDate { get; set; }

        public string DescriptionOfVaDisability { get; set; }

        public bool? ValidVaCard { get; set; }

        public DateTime? DateVaCardCopyObtained { get; set; }
    }
}
