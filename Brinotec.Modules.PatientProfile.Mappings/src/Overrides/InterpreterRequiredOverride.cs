/*
 * Maps the InterpreterRequired lookup entity onto a code/meaning table, with CODE as the
 * identifier and MEANING as the Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class InterpreterRequiredOverride : IAutoMappingOverride<InterpreterRequired>
    {
        public void Override(AutoMapping<InterpreterRequired> mapping)
        {
			mapping.Id(x => x.Id).Column("CODE");
			mapping.Map(x => x.Name).Column("MEANING");
			// The table name is used exactly as written, and it shares its prefix with the
			// EnglishProficiency table.
			mapping.Table("LANGUAGES_ENTRY_DATE_9000001C9000001_86_SOC_INTREPRETER_REQUIRED");

        }
    }
}
