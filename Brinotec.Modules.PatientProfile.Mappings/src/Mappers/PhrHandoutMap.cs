/*
 * Maps patient PHR handout entries to their table. The id comes from a custom generator that is
 * given the PhrHandoutDate and Patient properties, and IEN and Handout are stored through custom
 * types.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public class PhrHandoutMap: ClassMap<PhrHandoutEntity> 
    {
        public PhrHandoutMap()
        {
            Table("PHR_HANDOUT_DATE_9000001C9000001_8901");

            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeDateGenerator>(
                delegate(ParamBuilder y) { y.AddParam("dateProperty", "PhrHandoutDate").AddParam("keyProperty", "Patient"); });

            Map(x => x.IEN).Column("IEN").CustomType<CacheInternalDateType>();

            References(x => x.Patient).Column("PATIENT");
            
            

            Map(x => x.PhrHandoutDate).Column("PHR_HANDOUT_DATE").CustomType<CacheDateType>();
            // Handout is stored through ZeroOneType instead of the default mapping for its
            // property type.
            Map(x => x.Handout).Column("HANDOUT").CustomType<ZeroOneType>();
        }
    }
    
}
