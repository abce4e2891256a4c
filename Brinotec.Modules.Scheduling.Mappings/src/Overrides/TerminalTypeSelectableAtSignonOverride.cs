/*
 * Binds TerminalTypeSelectableAtSignon to its selectable-at-signon code table during automapping,
 * so each row's CODE column loads as Id and its MEANING column loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class TerminalTypeSelectableAtSignonOverride : IAutoMappingOverride<TerminalTypeSelectableAtSignon>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<TerminalTypeSelectableAtSignon> mapping)
        {
            mapping.Table("TERMINAL_TYPE_SOC_SELECTABLE_AT_SIGNON");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
