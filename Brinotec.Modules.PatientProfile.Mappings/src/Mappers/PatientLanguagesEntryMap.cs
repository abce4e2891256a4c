/*
 * Maps the patient languages entry entity to its table with Fluent NHibernate. It sets an id from
 * a custom generator, a patient link and the entry date, plus four optional coded references and a
 * child collection of other spoken languages.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;
namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class PatientLanguagesEntryMap : ClassMap<PatientLanguagesEntry>
    {
        public PatientLanguagesEntryMap()
        {
            // The id is not database-generated. The custom generator is given the IEN column name
            // and the Patient property as parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(
                delegate(ParamBuilder m) { m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient"); });
            References(x => x.Patient).Column("PATIENT");
            Map(x => x.LanguagesEntryDate).Column("LANGUAGES_ENTRY_DATE").CustomType<CacheDateType>();
            // With NotFound.Ignore, a code that has no matching row loads as null instead of
            // throwing.
            References(x => x.PrimaryLanguage).Column("PRIMARY_LANGUAGE").Fetch.Select().NotFound.Ignore();
            References(x => x.PreferredLanguage).Column("PREFERRED_LANGUAGE").Fetch.Select().NotFound.Ignore();
            References(x => x.EnglishProficiency).Column("ENGLISH_PROFICIENCY").Fetch.Select().NotFound.Ignore();
            References(x => x.InterpreterRequired).Column("INTREPRETER_REQUIRED").Fetch.Select().NotFound.Ignore();
            // Inverse leaves the foreign key to the child side. Saves and deletes cascade to the
            // children, and children removed from the bag are deleted.
            HasMany(x => x.OtherLanguagesSpoken).KeyColumn("LANGUAGES_ENTRY_DATE_9000001C9000001_86").Inverse().
                Cascade.AllDeleteOrphan().LazyLoad().AsBag().Fetch.Select();
            

            Table("LANGUAGES_ENTRY_DATE_9000001C9000001_86");
        }
        
        
    }
}
