/*
 * Maps FinalASheetDefault to its parameter table as a code-and-meaning pair.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class FinalASheetDefaultOverride : IAutoMappingOverride<FinalASheetDefault>
    {
        public void Override(AutoMapping<FinalASheetDefault> mapper)
        {
            mapper.Table(@"GARRALIN_ADT_PARAMETERS_SOC_FINAL_A_SHEET_DEFAULT");
            // The id and Code both read the CODE column, so each row's key is its code value.
            mapper.Id(x => x.Id).Column(@"CODE");
            mapper.Map(x => x.Code).Column(@"CODE");
            mapper.Map(x => x.Name).Column(@"MEANING");
        }
    }
}
