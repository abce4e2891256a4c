/*
 * Maps FinalSectionOfLetter onto FINAL_SECTION_OF_LETTER_407_5C407_53 in schema BMW_BSF_VW, keyed
 * by RowId, with FinalLetterSection read from FINAL_SECTION_OF_LETTER and any other members left
 * to automapping.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class FinalSectionOfLetterOverride : IAutoMappingOverride<FinalSectionOfLetter>
    {
        public void Override(AutoMapping<FinalSectionOfLetter> mapping)
        {
            mapping.Table("FINAL_SECTION_OF_LETTER_407_5C407_53");
            mapping.Id(x => x.ID).Column("RowId");
            
            mapping.Map(x => x.FinalLetterSection).Column("FINAL_SECTION_OF_LETTER");

            mapping.Schema("BMW_BSF_VW");
        }
    }
}
