/*
 * Makes the automapped Tribe a read-only entity with a read-only cache strategy, maps its unused
 * flag as Y/N and loads its keywords eagerly from a separate value table.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;
using NHibernate.Type;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class TribeOverride : IAutoMappingOverride<Tribe>
    {
        public void Override(AutoMapping<Tribe> mapping)
        {
            mapping.ReadOnly();
            mapping.Cache.ReadOnly();

            mapping.Map(x => x.TribeUnused).CustomType<YesNoType>().Column("OLD_TRIBE_NAME_UNUSED");

            //its a read only item, so we don't want to save these changes
            mapping.IgnoreProperty(x => x.DisplayName);

            // Keywords are plain strings from the KEYWORDS column, matched by TRIBE and written
            // through the camel-case backing field.
            mapping.HasMany(x => x.Keyword)
                .Table("KEYWORDS_9999999_03C9999999_31201")
                .KeyColumn("TRIBE")
                .Element("KEYWORDS")
                .Fetch.Select()
                .Access.CamelCaseField()
                .Not.LazyLoad();
        }
    }
}
