/*
 * Reads WaitingListItem from its patient table and takes DateOfBirth from the DOB column; other
 * properties keep their conventional column names.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class WaitingListItemOverride : IAutoMappingOverride<WaitingListItem>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<WaitingListItem> mapping)
        {
            mapping.Map(x => x.DateOfBirth).Column("DOB");
            mapping.Table("PATIENT_9009017_1C9009017_11");
        }
    }
}
