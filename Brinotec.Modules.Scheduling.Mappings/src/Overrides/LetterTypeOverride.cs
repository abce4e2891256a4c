/*
 * Maps LetterType to LETTER_TYPE, taking ID from CODE and Name from CODE_NAME rather than the
 * MEANING column used by the neighbouring lookups.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class LetterTypeOverride : IAutoMappingOverride<LetterType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<LetterType> mapping)
        {
            mapping.Table("LETTER_TYPE");
            mapping.Id(x => x.ID).Column("CODE");
            mapping.Map(x => x.Name).Column("CODE_NAME");
        }
    }
}
