/*
 * Adjusts the automapped AdvanceDirective entity. It sets the table, ties each row to a patient
 * and a type, maps Reason through a custom type, and renames the directive column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class AdvanceDirectiveOverride : IAutoMappingOverride<AdvanceDirective>
    {
        public void Override(AutoMapping<AdvanceDirective> mapping)
        {

            mapping.Table("DATE_OF_ENTRY_9000040C9000040_11");

            // The patient link is marked not nullable. Even so, a key with no matching patient row
            // loads as null instead of raising an error.
            mapping.References(x => x.Patient)
                .Column("ADVANCE_DIRECTIVE")
                .Not.Nullable()
                .NotFound.Ignore();

            mapping.References(x => x.Type)
                .NotFound.Ignore();

            mapping.Map(x => x.Reason)
                .CustomType<NullStringType>();

            // ADVANCE_DIRECTIVE0 is used here because the ADVANCE_DIRECTIVE column already holds
            // the patient key.
            mapping.Map(x => x.Directive)
                .Column("ADVANCE_DIRECTIVE0");
        }
    }
}
