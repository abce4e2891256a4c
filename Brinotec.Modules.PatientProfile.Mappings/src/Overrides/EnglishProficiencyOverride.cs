/*
 * Maps the EnglishProficiency lookup entity onto a code/meaning table, taking its identifier from
 * CODE and its Name from MEANING in place of the automapper's default column choices.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class EnglishProficiencyOverride : IAutoMappingOverride<EnglishProficiency>
    {
        public void Override(AutoMapping<EnglishProficiency> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			// The table name is used verbatim; InterpreterRequiredOverride points at a sibling
			// table that shares this prefix.
			mapping.Table("LANGUAGES_ENTRY_DATE_9000001C9000001_86_SOC_ENGLISH_PROFICIENCY");

        }
    }
}
