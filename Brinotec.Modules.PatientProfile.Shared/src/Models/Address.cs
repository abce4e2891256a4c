using System;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Models
{
    /// <summary>
    /// The address, phones and community of a patient, as the demographics view holds them.
    /// </summary>
    public class Address : IModelComponent
    {
        public Community CurrentCommunity { get; set; }

        public DateTime CommunityJoiningDate { get; set; }

        public string StreetLine1 { get; set; }

        public string StreetLine2 { get; set; }

        public string StreetLine3 { get; set; }

        public string City { get; set; }

        public State State { get; set; }

        public string ZipCode { get; set; }

        public string NonUsZipCode { get; set; }

        public string ResidencePhone { get; set; }

        public string WorkPhone { get; set; }

        public string OtherPhone { get; set; }

        public string EmailAddress { get; set; }

        public PatientResidence PatientResidence { get; set; }

        /// <summary>
        /// The name of the pharmacy residence.
        /// </summary>
        public string RxPatientResidence
        {
            get { return PatientResidence == null ? null : PatientResidence.Name; }
        }
    }
}
