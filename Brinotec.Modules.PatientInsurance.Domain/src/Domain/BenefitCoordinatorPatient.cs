/*
 * Groups a patient's benefit coordinator cases and hands out the first one, or a fresh case when
 * there is none.
 */
using System.Collections.Generic;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Domain;

namespace Brinotec.Modules.PatientInsurance.Domain.Domain
{
    public class BenefitCoordinatorPatient : AggregateRoot<long>
    {
        public BenefitCoordinatorPatient()
        {
            BenefitCoordinatorCases = new List<BenefitCoordinatorCases>();
        }

        public virtual IList<BenefitCoordinatorCases> BenefitCoordinatorCases { get; set; }

        public virtual BenefitCoordinatorCases GetBenefitCoordinatorCase()
        {
            if (BenefitCoordinatorCases.Count > 0)
            {
                return BenefitCoordinatorCases[0];
            }
            // The fresh case is linked to this patient but not added to BenefitCoordinatorCases,
            // so it only joins the list if the caller adds it or saves it.
            return new BenefitCoordinatorCases
            {
                Patient = this
            };
        }
    }
}
