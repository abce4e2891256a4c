/*
 * Customizes the automapped DefaultFileRoomListSort entity so it reads its own lookup table. Each
 * row pairs a CODE key with MEANING text.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{ 
    public class DefaultFileRoomListSortOverride : IAutoMappingOverride<DefaultFileRoomListSort>
    {
        public void Override(AutoMapping<DefaultFileRoomListSort> mapping)
        {
            mapping.Table("GARRALIN_SCHEDULING_PARAMETERS_SOC_DEFAULT_FILE_ROOM_LIST_SORT");
            // Both columns are named explicitly because the convention-derived names would not
            // match this table's columns.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
