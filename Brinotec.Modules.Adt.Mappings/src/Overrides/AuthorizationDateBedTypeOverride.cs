/*
 * Maps AuthorizationDateBedType onto the bed-type code/meaning lookup table that
 * AuthorizationDate.BedType references; CODE supplies both the identifier and Code, and MEANING
 * supplies Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AuthorizationDateBedTypeOverride : IAutoMappingOverride<AuthorizationDateBedType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AuthorizationDateBedType> mapper)
        {
            mapper.Table("AUTHORIZATION_DATE_9009016_5C9009016_52_SOC_BED_TYPE");
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
