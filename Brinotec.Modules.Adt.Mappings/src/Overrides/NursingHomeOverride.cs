/*
 * Points the NursingHome lookup entity at VA_ADMITTING_REGULATION_SOC_NURSING_HOME and names its
 * key and value columns.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class NursingHomeOverride : IAutoMappingOverride<NursingHome>
    {
        public void Override(AutoMapping<NursingHome> mapper)
        {
            mapper.Table("VA_ADMITTING_REGULATION_SOC_NURSING_HOME");
            // CODE serves as both the key and the Code property, so the two match on load, while
            // MEANING supplies the display Name.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
