/*
 * Groups a patient's personal details into one plain object that has no id or base type, unlike
 * the entities beside it. It only stores values and enforces no rules.
 */
using System;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Domain.Domain
{
    /// <summary>
    /// The personal details of a patient: birth, sex, marital status, religion, beneficiary and employment.
    /// </summary>
    public class Demographics
    {
        /// <summary>
        /// A non-nullable DateTime, so an unset birth date reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public virtual DateTime DateOfBirth { get; set; }

        public virtual string BirthCity { get; set; }

        public virtual State BirthState { get; set; }

        public virtual Sex Sex { get; set; }

        public virtual MaritalStatus MaritalStatus { get; set; }

        public virtual Religion Religion { get; set; }

        public virtual Beneficiary Beneficiary { get; set; }

        public virtual Employer Employer { get; set; }

        public virtual EmploymentStatus EmploymentStatus { get; set; }

        /// <summary>
        /// Free text with no format check, unlike the structured birth place and residence.
        /// </summary>
        public virtual string LocationOfHome { get; set; }

        public virtual PatientResidence RxPatientResidence { get; set; }
    }
}
