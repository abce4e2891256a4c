/*
 * Sets how NHibernate stores EligibilityModifierReason: its own table, plus a link to the
 * eligibility modifier it belongs to.
 */
using Brinotec.Modules.PatientProfile.Models;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class EligibilityModifierReasonOverride : IAutoMappingOverride<EligibilityModifierReason>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<EligibilityModifierReason> mapping)
        {
            mapping.Table("ELIGIBILITY_MODIFIERS_9000001C9000001_03401");
            // NotFound.Ignore makes a modifier key with no matching row load as null instead of
            // failing.
            mapping.References(x => x.EligibilityModifier).Column("ELIGIBILITY_MODIFIERS").NotFound.Ignore();
        }
    }
}
