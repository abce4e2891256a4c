/*
 * Maps each pairing of a clinic and a privileged user in PRIVILEGED_USER_44c44_04 as an entity
 * with two references.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
	public class ClinicPrivilegedUserEntityMap : ClassMap<ClinicPrivilegedUserEntity>
	{
		public ClinicPrivilegedUserEntityMap()
		{
			// RowId comes from CompositeIdentityGenerator, given the two reference properties,
			// Clinic and PrivilegedUser, as its key parts.
			Id(x => x.Id).Column("RowId").GeneratedBy.Custom(typeof(CompositeIdentityGenerator), m => { m.AddParam("key1Property", "Clinic").AddParam("key2Property", "PrivilegedUser"); });
			References(x => x.Clinic).Column("HOSPITAL_LOCATION");
			References(x => x.PrivilegedUser).Column("PRIVILEGED_USER");
			Table("PRIVILEGED_USER_44c44_04");
		}
	}
}
