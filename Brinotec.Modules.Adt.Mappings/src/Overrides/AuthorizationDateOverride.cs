/*
 * Maps AuthorizationDate rows keyed by ROWID, each holding an authorization date, a bed-type
 * lookup and a bed count.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using NHIbernateExtensions = Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AuthorizationDateOverride : IAutoMappingOverride<AuthorizationDate>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AuthorizationDate> mapper)
        {
            mapper.Table("AUTHORIZATION_DATE_9009016_5C9009016_52");
            mapper.Id(x => x.ID).Column("ROWID");
            // The date column is converted through NHIbernateExtensions.CacheDateType rather than
            // NHibernate's default date handling.
            mapper.Map(x => x.DateOfAuthorization).Column("AUTHORIZATION_DATE").CustomType(typeof(NHIbernateExtensions.CacheDateType));
            // A BED_TYPE value with no matching lookup row leaves BedType null.
            mapper.References(x => x.BedType).Column("BED_TYPE").NotFound.Ignore();
            mapper.Map(x => x.NumberOfBeds).Column("NUMBER_OF_BEDS");
        }
    }
}
