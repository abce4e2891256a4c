/*
 * Maps the AppointmentStatusSoc lookup onto its code table during automapping, so each stored CODE
 * loads as Id and its MEANING loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class AppointmentStatusSocOverride : IAutoMappingOverride<AppointmentStatusSoc>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AppointmentStatusSoc> mapping)
        {
            mapping.Table("APPOINTMENT_2C2_98_SOC_STATUS");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
