/*
 * Maps an extra spoken-language row that hangs off a patient's languages entry and points at a
 * language lookup.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class OtherLanguageSpokenMap : ClassMap<OtherLanguageSpoken>
    {
        public OtherLanguageSpokenMap()
        {
            // No generator is declared here; the RowId value goes through the CompositeId custom
            // type.
            Id(x => x.Id).Column("RowId").CustomType(typeof(CompositeId));
            References(x => x.PatientLanguagesEntry).Column("LANGUAGES_ENTRY_DATE_9000001C9000001_86").NotFound.Ignore();
            References(x => x.OtherLanguage).Column("OTHER_LANGUAGE_SPOKEN").Fetch.Select().NotFound.Ignore();

            Table("OTHER_LANGUAGE_SPOKEN_9000001_86C9000001_8605");
        }
    }
}
