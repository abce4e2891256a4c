/*
 * Stores one Medicare secondary payer survey: when it was given, whether the patient is MSP and
 * why, who completed it and when it was signed.
 */
using System;
using JetBrains.Annotations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class PatientMspSurvey : Entity<long>
    {
        public virtual DateTime DateSurveyGiven { get; set; }

        /// <summary>
        /// AddMspSurvey and ChangeMspSurvey set this to a new Patient object built from the insured
        /// patient's Id and Name.
        /// </summary>
        [UsedImplicitly]
        public virtual Patient Patient { get; set; }

        public virtual bool IsMspPatient { get; set; }

        public virtual MedicareSecondaryReason MedicareSecondaryReason { get; set; }

        public virtual Person WhoCompletedTheForm { get; set; }

        public virtual DateTime? SignatureDate { get; set; }
    }
}
