/*
 * Maps AdtMedicalCenterDivision as a read-only entity with a read-only cache strategy, so
 * NHibernate never writes changes to the entity back to MEDICAL_CENTER_DIVISION.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdtMedicalCenterDivisionOverride : IAutoMappingOverride<AdtMedicalCenterDivision>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdtMedicalCenterDivision> mapper)
        {
            mapper.ReadOnly();
            mapper.Cache.ReadOnly();
            mapper.Id(x => x.ID).Column("IEN");
            // Parameters is looked up by the division's own IEN, so both rows share one key;
            // ForeignKey("NAME") only names the constraint for schema generation.
            mapper.References(x => x.Parameters).Column("IEN").ForeignKey("NAME").NotFound.Ignore();
            mapper.References(x => x.Institution).Column("INSTITUTION_FILE_POINTER").NotFound.Ignore();
            mapper.Table("MEDICAL_CENTER_DIVISION");
        }
    }
}
