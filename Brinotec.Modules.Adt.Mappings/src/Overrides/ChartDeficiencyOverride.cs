/*
 * Changes only the Active property of the otherwise auto-mapped ChartDeficiency, reading it from
 * ACTIVEINACTIVE through NHIbernateExtensions.ZeroOneType instead of the default conversion.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using NHIbernateExtensions = Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class ChartDeficiencyOverride : IAutoMappingOverride<ChartDeficiency>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<ChartDeficiency> mapping)
        {
            mapping.Map(x => x.Active).Column("ACTIVEINACTIVE").CustomType(typeof(NHIbernateExtensions.ZeroOneType));
        }
    }
}
