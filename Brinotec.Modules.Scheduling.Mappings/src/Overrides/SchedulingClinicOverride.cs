/*
 * Maps SchedulingClinic onto HOSPITAL_LOCATION. It tolerates missing division and institution
 * rows, drops three properties from persistence, and exposes the clinic's resources as a lazy
 * collection.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class SchedulingClinicOverride : IAutoMappingOverride<SchedulingClinic>
    {
        public void Override(AutoMapping<SchedulingClinic> mapping)
        {
            mapping.Table("HOSPITAL_LOCATION");
            // With NotFound.Ignore, a dangling Division or Institution key yields null instead of
            // a load error.
            mapping.References(x => x.Division).NotFound.Ignore();
            mapping.References(x => x.Institution).NotFound.Ignore();
            // Active, ResourceName and Configurable are never read from or written to the table.
            mapping.IgnoreProperty(x => x.Active);
            mapping.IgnoreProperty(x => x.ResourceName);
            mapping.IgnoreProperty(x => x.Configurable);
            // The child rows hold the clinic key in their HOSPITAL_LOCATION column, the column the
            // resource mappings use for their location reference. The collection is accessed
            // through its camel-case backing field.
            mapping.HasMany(x => x.Resources).LazyLoad().KeyColumn("HOSPITAL_LOCATION").Access.CamelCaseField();
        }
    }
}
