/*
 * Component holding a patient's veteran answers. IsVeteran and ValidVaCard are nullable and
 * separate unanswered from no, while ServiceConnected is a plain bool that reads false when unset;
 * the service dates and the card copy date are nullable.
 */
using System;
using Brinotec.Common;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The veteran status and service of a patient.
    /// </summary>
    public class VeteranInformation : IModelComponent
    {
        public bool? IsVeteran { get; set; }

        public string ClaimNumber { get; set; }

        public bool ServiceConnected { get; set; }

        public VietnamServiceIndicated VietnamServiceIndicated { get; set; }

        public BranchOfService ServiceBranch { get; set; }

        public DateTime? ServiceEntryDate { get; set; }

        public DateTime? ServiceSeparationDate { get; set; }

        public string DescriptionOfVaDisability { get; set; }

        public bool? ValidVaCard { get; set; }

        public DateTime? DateVaCardCopyObtained { get; set; }
    }
}
