/*
 * Maps ShortOrLongFormRs to its scheduling parameters code table during automapping, so each
 * stored CODE loads as Id and its MEANING loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ShortOrLongFormRsOverride : IAutoMappingOverride<ShortOrLongFormRs>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<ShortOrLongFormRs> mapping)
        {
            mapping.Table("GARRALIN_SCHEDULING_PARAMETERS_SOC_SHORT_OR_LONG_FORM_RS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
