/*
 * Maps a narrow view of the PATIENT table, reading only the IEN key and the location of home
 * value.
 */
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class LocationOfHomeMap : ClassMap<PatientLocationOfHome>
    {
        public LocationOfHomeMap()
        {
            Table("PATIENT");
            Id(x => x.Id).Column("IEN");
            Map(x => x.LocationOfHome).Column("LOCATION_OF_HOME ");
        }
    }
}
