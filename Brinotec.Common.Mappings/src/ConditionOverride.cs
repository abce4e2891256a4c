/*
 * Points Condition at a code/meaning lookup table. CODE becomes the identifier and MEANING
 * supplies Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class ConditionOverride : IAutoMappingOverride<Condition>
    {
        #region IAutoMappingOverride<Condition> Members

        public void Override(AutoMapping<Condition> mapping)
        {
            mapping.Table("VA_PATIENT_SOC_CONDITION");

            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // Inactive is left out of the mapping, so it is never loaded from or saved to the
            // table.
            mapping.IgnoreProperty(x => x.Inactive);
        }

        #endregion
    }
}
