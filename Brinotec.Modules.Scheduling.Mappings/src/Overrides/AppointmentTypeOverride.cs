/*
 * Maps AppointmentType with automapping defaults except for Code, which is read from and written
 * to the SYNONYM column; the table name is left to the conventions.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class AppointmentTypeOverride : IAutoMappingOverride<AppointmentType>
    {
        public void Override(AutoMapping<AppointmentType> mapping)
        {
            mapping.Map(x => x.Code).Column("SYNONYM");
        }
    }
}
