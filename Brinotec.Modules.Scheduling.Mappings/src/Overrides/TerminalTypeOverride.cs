/*
 * Only the table name of TerminalType is overridden, to TERMINAL_TYPE; its key and columns follow
 * the automapping conventions.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class TerminalTypeOverride : IAutoMappingOverride<TerminalType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<TerminalType> mapping)
        {
            mapping.Table("TERMINAL_TYPE");
        }
    }
}
