/*
 * Maps SeriouslyIll onto the WARD_LOCATION_SOC_SERIOUSLY_ILL lookup table, which pairs a code with
 * a meaning.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class SeriouslyIllOverride : IAutoMappingOverride<SeriouslyIll>
    {
        public void Override(AutoMapping<SeriouslyIll> mapper)
        {
            mapper.Table("WARD_LOCATION_SOC_SERIOUSLY_ILL");
            // The identifier and the Code property are both bound to the CODE column, so a row's
            // code is also its key.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
