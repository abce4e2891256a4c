/*
 * Maps the lodging reason entity onto LODGING_REASON, keyed by RowId, with a name column and a
 * many-to-one link through TYPE, which loads as a null Type when unmatched.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class LodgingReasonOverride:IAutoMappingOverride<LodgingReason>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<LodgingReason> mapper)
        {
            mapper.Table("LODGING_REASON");
            mapper.Id(x => x.ID).Column("RowId");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.References(x => x.Type).Column("TYPE").NotFound.Ignore();
            
        }
    }
}
