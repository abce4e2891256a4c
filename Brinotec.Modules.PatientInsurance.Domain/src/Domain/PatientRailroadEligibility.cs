/*
 * Stores a patient's railroad eligibility: the coverage dates and type, the plan, the identifying
 * details, and the group insurance.
 */
using System;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientRailroadEligibility : AggregateRoot<string>
    {
        public virtual DateTime StartDate { get; set; }

        public virtual DateTime? EndDate { get; set; }

        public virtual string CoverageType { get; set; }

        public virtual Insurer Plan { get; set; }

        public virtual string MedicareName { get; set; }

        public virtual string IdNumber { get; set; }

        public virtual string PersonCode { get; set; }

        public virtual Sex Gender { get; set; }

        public virtual DateTime? DateOfBirth { get; set; }

        public virtual EmployerGroupInsurance GroupInsurance { get; set; }

        /// <summary>
        /// Back reference to the PatientRailroadEligible record that owns this eligibility.
        /// </summary>
        [UsedImplicitly]
        public virtual PatientRailroadEligible RailroadEligible { get; set; }
    }
}
