/*
 * Maps guarantor eligibility periods, taking StartDate from EFFECTIVE_DATE and EndDate from
 * ENDING_DATE; GuarantorOverride loads them as a guarantor's Eligibilities.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class GuarantorEligibilityOverride : IAutoMappingOverride<GuarantorEligibility>
    {
        public void Override(AutoMapping<GuarantorEligibility> mapping)
        {
            // The entity is immutable, so changes made to loaded instances are not written back as
            // updates.
            mapping.ReadOnly();

            mapping.Map(x => x.StartDate)
                .Column("EFFECTIVE_DATE");

            mapping.Map(x => x.EndDate)
                .Column("ENDING_DATE");

            mapping.Table("EFFECTIVE_DATE_9000043_0101C9000043_0111");
        }
    }
}
