/*
 * Maps locations keyed by a database-generated RowId, each owning one Parameters object.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class LocationEntityMap : ClassMap<LocationEntity>
    {
        public LocationEntityMap()
        {
            Table("LOCATION");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();

            // Cascade.SaveUpdate makes saving or updating a location also save or update its
            // Parameters.
            HasOne(x => x.Parameters).ForeignKey("SITE_NAME").Cascade.SaveUpdate();
        }
    }
}
