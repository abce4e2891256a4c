/*
 * Maps PatientChangeTracking onto the PATIENT table, keyed by IEN, and reads the last-update
 * timestamp through a custom type.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class PatientChangeTrackingOverride : IAutoMappingOverride<PatientChangeTracking>
    {
        public void Override(AutoMapping<PatientChangeTracking> mapping)
        {
            mapping.Table("PATIENT");

            mapping.Id(x => x.ID).Column("IEN");
            // CacheDateTimeType from the infrastructure extensions converts this column, in place
            // of NHibernate's default date handling.
            mapping.Map(x => x.DateTimeOfLastUpdate).Column("DATETIME_OF_LAST_UPDATE").CustomType(typeof(CacheDateTimeType));
        }
    }
}
