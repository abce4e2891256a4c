/*
 * Holds a patient's veteran status and service details. IsVeteran, ValidVaCard and the dates are
 * nullable, so null can mark an unanswered item apart from false. ServiceConnected cannot be null.
 */
using System;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    public class Veteran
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
        public DateTime? VaInfoUpdated { get; set; }
    }
}
