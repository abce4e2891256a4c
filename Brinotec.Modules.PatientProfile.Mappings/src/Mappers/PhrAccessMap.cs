/*
 * Maps patient PHR access entries to their table. The id comes from a custom generator that is
 * given the PhrAccessDate and Patient properties, and IEN and Access are stored through custom
 * types.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PhrAccessMap: ClassMap<PhrAccessEntity> 
    {
        public PhrAccessMap()
        {
            Table("PHR_ACCESS_DATE_9000001C9000001_8801");

            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeDateGenerator>(
                delegate(ParamBuilder y) { y.AddParam("dateProperty", "PhrAccessDate").AddParam("keyProperty", "Patient"); });

            Map(x => x.IEN).Column("IEN").CustomType<CacheInternalDateType>();

            References(x => x.Patient).Column("PATIENT");
            
            

            Map(x => x.PhrAccessDate).Column("PHR_ACCESS_DATE").CustomType<CacheDateType>();
            // Access is stored through ZeroOneType instead of the default mapping for its property
            // type.
            Map(x => x.Access).Column("ACCESS").CustomType<ZeroOneType>();
        }
    }
    
}
