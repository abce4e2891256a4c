using System;
using System.Collections.Generic;
using Brinotec.Common;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientInsurance.Models
{
    /// <summary>
    /// A guarantor of a patient (GUARANTOR_9000043C9000043_0101): an employer, an insurer or a patient, with
    /// the periods it guarantees.
    /// </summary>
    public class Guarantor : Model<string>
    {
        public string ReferenceNumber { get; set; }

        public string PoNumber { get; set; }

        public DateTime DateOfBirth { get; set; }

        public Relationship Relation { get; set; }

        public Employer Employer { get; set; }

        public Insurer Insurer { get; set; }

        public GarralinPatient GuarantorPatient { get; set; }

        public Sex Gender { get; set; }

        private IList<GuarantorEligibility> eligibilities = new List<GuarantorEligibility>();

        public IList<GuarantorEligibility> Eligibilities
        {
            get { return eligibilities; }
            set { eligibilities = value; }
        }
    }
}
