/*
 * Maps ClinicAvailability onto AVAILABILITY_44C44_002, with DayOfWeek stored in NUMBEROFDAY and
 * ScheduleTimes mapped as a lazily loaded one-to-many collection.
 */
namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.Scheduling.Models;

    public class ClinicAvailabilityOverride : IAutoMappingOverride<ClinicAvailability>
    {
        public void Override(AutoMapping<ClinicAvailability> mapping)
        {
            mapping.Map(x => x.DayOfWeek).Column("NUMBEROFDAY");
            // Child rows point back to their parent through their AVAILABILITY_44C44_002 column,
            // and NHibernate fills the backing field scheduleTimes rather than calling the
            // property setter.
            mapping.HasMany(x => x.ScheduleTimes)
                .KeyColumn("AVAILABILITY_44C44_002")
                .Access.CamelCaseField()
                .LazyLoad();
            mapping.Table("AVAILABILITY_44C44_002");
        }
    }
}
