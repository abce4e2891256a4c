/*
 * Maps InitialSectionOfLetter onto a table qualified by an explicit schema. Only the key and the
 * letter section text are bound to named columns.
 */
using Brinotec.Modules.Scheduling.Models;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class InitialSectionOfLetterOverride : IAutoMappingOverride<InitialSectionOfLetter>
    {
        public void Override(AutoMapping<InitialSectionOfLetter> mapping)
        {
            mapping.Table("INITIAL_SECTION_OF_LETTER_407_5C407_52");
            // The entity key is taken from the RowId column.
            mapping.Id(x => x.ID).Column("RowId");
            mapping.Map(x => x.InitialLetterSection).Column("INITIAL_SECTION_OF_LETTER");
            // This is the only override among these mappings that sets a schema, so queries name
            // the table as BMW_BSF_VW plus the table name.
            mapping.Schema("BMW_BSF_VW");
        }
    }
}
