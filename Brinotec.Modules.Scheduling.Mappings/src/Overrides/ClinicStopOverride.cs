/*
 * Points the automapped ClinicStop entity at the BMW.CLINIC_STOP table; everything else stays with
 * the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ClinicStopOverride : IAutoMappingOverride<ClinicStop>
    {
        public void Override(AutoMapping<ClinicStop> mapping)
        {
            // The schema prefix places the table in the BMW schema, not the connection's default
            // schema.
            mapping.Table("BMW.CLINIC_STOP");
        }
    }
}
