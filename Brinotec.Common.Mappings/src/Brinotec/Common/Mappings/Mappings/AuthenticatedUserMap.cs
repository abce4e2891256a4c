/*
 * Maps AuthenticatedUser as a read-only entity on the NEW_PERSON table, keyed by IEN, with three
 * child collections that each join back through the NEW_PERSON column. Secondary menus and keys
 * load eagerly as plain name values into camel-case backing fields.
 */
using Brinotec.Common.Domain;
using FluentNHibernate.Mapping;

namespace Brinotec.Common.Mappings.Mappings
{
    public class AuthenticatedUserMap : ClassMap<AuthenticatedUser>
    {
        public AuthenticatedUserMap()
        {
            this.HibernateMapping.Not.AutoImport();
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            this.ReadOnly();
            this.Map(x => x.PrimaryMenu).Column("PRIMARY_MENU_OPTION_NAME");
            this.Map(x => x.Name).Column("NAME");
            this.Map(x => x.LockTime).Column("TIMED_READ__OF_SECONDS");
            this.Map(x => x.SSN).Column("SSN");
            this.HasMany(x => x.SecondaryMenus).Table("SECONDARY_MENU_OPTIONS_200C200_03").KeyColumn("NEW_PERSON").Element("SECONDARY_MENU_OPTIONS_NAME").Access.CamelCaseField().Not.LazyLoad();
            // Key rows that point at missing records are skipped rather than failing the load.
            this.HasMany(x => x.Keys).Table("KEYS_200C200_051").KeyColumn("NEW_PERSON").Element("KEY_01_NAME").Access.CamelCaseField().NotFound.Ignore().Not.LazyLoad();
            // Divisions load lazily with a separate select and are owned by the division side, so
            // user operations neither write nor cascade to them.
            this.HasMany(x => x.AccessibleDivisions).KeyColumn("NEW_PERSON").Inverse().Fetch.Select().Cascade.None().LazyLoad().AsBag();
            this.Table("NEW_PERSON");
        }
    }
}
