/*
 * Maps AppointmentStatus onto APPOINTMENT_STATUS, reading Code from ABBREVIATION and NoShowAllowed
 * from NOSHOW_ALLOWED, while any other members keep their automapped column names.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class AppointmentStatusOverride : IAutoMappingOverride<AppointmentStatus>
    {
        public void Override(AutoMapping<AppointmentStatus> mapping)
        {
            mapping.Table("APPOINTMENT_STATUS");
            mapping.Map(x => x.Code).Column("ABBREVIATION");
            mapping.Map(x => x.NoShowAllowed).Column("NOSHOW_ALLOWED");
        }
    }
}
