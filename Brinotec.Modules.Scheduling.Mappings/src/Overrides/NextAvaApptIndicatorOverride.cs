/*
 * Binds NextAvaApptIndicator to its indicator code table, with CODE as Id and MEANING as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class NextAvaApptIndicatorOverride : IAutoMappingOverride<NextAvaApptIndicator>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<NextAvaApptIndicator> mapping)
        {
            // The doubled underscores are part of the table name string and must be kept as
            // written for the mapping to reach that table.
            mapping.Table("APPOINTMENT_2C2_98_SOC_NEXT_AVA__APPT__INDICATOR");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
