/*
 * Maps PhrAccess to its table. The access date is converted through CacheDateType and the access
 * flag through ZeroOneType.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PhrAccessOverride : IAutoMappingOverride<PhrAccess>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PhrAccess> mapping)
        {
            mapping.Table("PHR_ACCESS_DATE_9000001C9000001_8801");
            mapping.Map(x => x.PhrAccessDate).Column("PHR_ACCESS_DATE").CustomType(typeof(CacheDateType));
            // Access is only read and written through ZeroOneType, never as the raw column value.
            mapping.Map(x => x.Access).Column("ACCESS").CustomType(typeof(ZeroOneType));
        }
    }
}
