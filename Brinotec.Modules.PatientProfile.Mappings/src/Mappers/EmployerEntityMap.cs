/*
 * Maps employer records, keyed by a database-generated IEN, with a name, phone, abbreviation,
 * address fields and a state lookup.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
 using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class EmployerEntityMap : ClassMap<EmployerEntity>
    {
        public EmployerEntityMap()
        {
            Table("EMPLOYER");
            // DynamicUpdate makes NHibernate write only the columns whose values changed on each
            // UPDATE, not the whole row.
            DynamicUpdate();

            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            Map(x => x.Name).Column("EMPLOYER");
            Map(x => x.Phone).Column("PHONE").CustomType<NullStringType>();
            Map(x => x.Abbreviation).Column("ABBREVIATION").CustomType<NullStringType>();
            Map(x => x.StreetAddress).Column("STREET_ADDRESS").CustomType<NullStringType>();
            Map(x => x.StreetAddressLine2).Column("STREET_ADDRESS_LINE_2").CustomType<NullStringType>();
            Map(x => x.City).Column("CITY").CustomType<NullStringType>();
            // State is loaded by a separate select, and a STATE value that matches no row yields a
            // null State rather than an error.
            References(x => x.State).Column("STATE").Fetch.Select().NotFound.Ignore();
            Map(x => x.Zip).Column("ZIP").CustomType<NullStringType>();
        }
    }
}
