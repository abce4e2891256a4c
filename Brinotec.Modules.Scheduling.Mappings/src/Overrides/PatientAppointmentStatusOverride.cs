/*
 * Maps PatientAppointmentStatus to a CODE/MEANING lookup table, following the same pattern as the
 * other status and option lookups.
 */
using Brinotec.Modules.Scheduling.Models;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class PatientAppointmentStatusOverride : IAutoMappingOverride<PatientAppointmentStatus>
    {
        public void Override(AutoMapping<PatientAppointmentStatus> mapping)
        {
            mapping.Table("APPOINTMENT_2C2_98_SOC_STATUS");
            // Id is read from CODE and Name from MEANING.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
