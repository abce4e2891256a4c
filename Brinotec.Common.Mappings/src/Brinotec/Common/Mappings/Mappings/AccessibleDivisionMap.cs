/*
 * Maps AccessibleDivision as a read-only entity on the DIVISION_200c200_02 table, linking a
 * NEW_PERSON row to a DIVISION row with a default flag, with ids from a custom generator.
 */
using Brinotec.Common.Domain;
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Mappings
{
    public class AccessibleDivisionMap : ClassMap<AccessibleDivision>
    {
        public AccessibleDivisionMap()
        {
            // Without auto-import, HQL queries must name this entity by its fully qualified class
            // name.
            this.HibernateMapping.Not.AutoImport();
            this.Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Person"));
            this.ReadOnly();
            this.References(x => x.Person).Column("NEW_PERSON");
            this.References(x => x.Division).Column("DIVISION");
            this.Map(x => x.Default).Column("DEFAULT1").CustomType(typeof(ZeroOneType));
            this.Table("DIVISION_200c200_02");
        }

    }
}
