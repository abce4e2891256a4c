/*
 * Maps one row of OVERBOOK_USER_9009017_2C9009017_21 that links a clinic setup record, a user and
 * an overbook level.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class OverbookUserEntityMap : ClassMap<OverbookUserEntity>
	{
		public OverbookUserEntityMap()
		{
			// The generated RowId is built from ClinicParameter and User only, so OverbookLevel
			// plays no part in the identity.
			Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeIdentityGenerator), m => { m.AddParam("key1Property", "ClinicParameter").AddParam("key2Property", "User"); });
			References(x => x.ClinicParameter).Column("CLINIC_SETUP_PARAMETERS");
			References(x => x.User).Column("OVERBOOK_USER");
			References(x => x.OverbookLevel).Column("OVERBOOK_LEVEL");
			Table("OVERBOOK_USER_9009017_2C9009017_21");
		}
	}
}
