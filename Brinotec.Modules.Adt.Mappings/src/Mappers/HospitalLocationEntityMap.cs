/*
 * Maps hospital locations to HOSPITAL_LOCATION, keyed by an IEN that the database generates. Its
 * four references are fetched together with the location rather than left as lazy proxies.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
    public class HospitalLocationEntityMap : ClassMap<HospitalLocationEntity>
    {
        public HospitalLocationEntityMap()
        {
            Table("HOSPITAL_LOCATION");

            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();

            Map(x => x.Name).Column("NAME");
            // Abbreviation is read and written through NullStringType instead of the default
            // string mapping.
            Map(x => x.Abbreviation).Column("ABBREVIATION").CustomType<NullStringType>();
            Map(x => x.Type).Column("TYPE");
			// Not.LazyLoad loads the referenced row as soon as the location loads, and
			// NotFound.Ignore turns a pointer to a missing row into null; the three references
			// below work the same way.
			References(x => x.TypeExtension).Column("TYPE_EXTENSION").Not.LazyLoad().NotFound.Ignore();
            References(x => x.Division).Column("DIVISION").Not.LazyLoad().NotFound.Ignore();
            References(x => x.Institution).Column("INSTITUTION").Not.LazyLoad().NotFound.Ignore();
            References(x => x.WardLocationFilePointer).Column("WARD_LOCATION_FILE_POINTER").Not.LazyLoad().NotFound.Ignore();
        }
        
    }
}
