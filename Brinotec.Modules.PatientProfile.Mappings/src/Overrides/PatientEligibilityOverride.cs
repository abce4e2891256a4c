/*
 * Maps PatientEligibility onto a code table whose key is stored in CODE and whose display text is
 * stored in MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientEligibilityOverride : IAutoMappingOverride<PatientEligibility>
    {
        public void Override(AutoMapping<PatientEligibility> mapping)
        {
            // The identifier comes from CODE rather than the conventional Id column, so Id values
            // are the stored codes.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("PATIENT_SOC_ELIGIBILITY_STATUS");
        }
    }
}
