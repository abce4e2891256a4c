/*
 * Adjusts the automapped AuthorizedBeds entity: each row of AUTHORIZED_BEDS_DATE_42C42_09, keyed
 * by IEN, gives a date and the number of beds authorized then, with the date converted from the
 * database format.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure;
using NHIbernateExtensions = Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AuthorizedBedsOverride : IAutoMappingOverride<AuthorizedBeds>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AuthorizedBeds> mapper)
        {
            mapper.Table("AUTHORIZED_BEDS_DATE_42C42_09");
            mapper.Id(x => x.ID).Column("IEN");
            // The authorized-beds date is stored in the database date format, so CacheDateType
            // converts it.
            mapper.Map(x => x.AuthorizedBedsDate).Column("AUTHORIZED_BEDS_DATE").CustomType(typeof(NHIbernateExtensions.CacheDateType));
            // No custom type is set, so the count is read with the default conversion for the
            // property's type.
            mapper.Map(x => x.NumberOfAuthorizedBeds).Column("NUMBER_OF_AUTHORIZED_BEDS");
        }
    }
}
