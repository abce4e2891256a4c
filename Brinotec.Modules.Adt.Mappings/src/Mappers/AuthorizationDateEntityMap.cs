using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Mappers
{
	public class AuthorizationDateEntityMap : ClassMap<AuthorizationDateEntity>
	{
		public AuthorizationDateEntityMap()
		{
			Table("AUTHORIZATION_DATE_9009016_5C9009016_52");

			// Ids come from CompositeIncrementGenerator, keyed on GarralinWardDefinition with the IEN
			// column as the running maximum, so rows are numbered per ward definition.
			Id(x => x.Id).Column("ROWID")
				.GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("keyProperty", "GarralinWardDefinition").AddParam("maxColumn", "IEN"));

			// CacheDateType converts between the stored date format and the property type.
			Map(x => x.DateOfAuthorization).Column("AUTHORIZATION_DATE").CustomType<CacheDateType>();
			References(x => x.BedType).Column("BED_TYPE").NotFound.Ignore();
			Map(x => x.NumberOfBeds).Column("NUMBER_OF_BEDS");
			// Cascade.None means saving an authorisation date never saves or updates its ward
			// definition.
			References(x => x.GarralinWardDefinition).Column("GARRALIN_WARD_DEFINITION").Cascade.None().NotFound.Ignore();
		}
	}
}
