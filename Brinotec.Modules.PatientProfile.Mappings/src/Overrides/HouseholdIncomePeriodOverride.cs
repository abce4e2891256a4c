/*
 * Maps the HouseholdIncomePeriod lookup entity to PATIENT_SOC_HOUSEHOLD_INCOME_PERIOD, using CODE
 * as the identifier and MEANING as the Name instead of the automapper's defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class HouseholdIncomePeriodOverride : IAutoMappingOverride<HouseholdIncomePeriod>
    {
        public void Override(AutoMapping<HouseholdIncomePeriod> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			mapping.Table("PATIENT_SOC_HOUSEHOLD_INCOME_PERIOD");

        }
    }
}
