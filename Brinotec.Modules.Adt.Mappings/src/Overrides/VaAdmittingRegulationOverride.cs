/*
 * Maps VaAdmittingRegulation onto the VA_ADMITTING_REGULATION table. It covers the descriptive
 * columns, an active flag and an optional link to a nursing home entity.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class VaAdmittingRegulationOverride : IAutoMappingOverride<VaAdmittingRegulation>
    {
        public void Override(AutoMapping<VaAdmittingRegulation> mapper)
        {
            mapper.Table("VA_ADMITTING_REGULATION");
            // The identifier comes from the table's RowId column.
            mapper.Id(x => x.ID).Column("RowId");
            mapper.Map(x => x.Number).Column("NUMBER");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.Map(x => x.Regulation).Column("REGULATION_");
            mapper.Map(x => x.CfrNumber2).Column("CFR_");
            mapper.Map(x => x.EdrCode).Column("EDR_CODE");
            // Active goes through the custom ZeroOneType rather than a default boolean mapping.
            mapper.Map(x => x.Active).Column("ACTIVE").CustomType<ZeroOneType>();
            // NURSING_HOME is a foreign key. With NotFound.Ignore, a value that matches no row
            // loads as a null NursingHome.
            mapper.References(x => x.NursingHome).Column("NURSING_HOME").NotFound.Ignore();
        }
    }
}
