/*
 * Maps registration users to NEW_PERSON, with a database-generated key and a patients collection
 * that loads lazily.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class RegistrationUserOverride : ClassMap<RegistrationUser>
    {
        public RegistrationUserOverride()
        {
            Id(x => x.Id).Column("ROWID").GeneratedBy.Identity();
            Map(x => x.Name).Column("Name");
            // Inverse means the patient side writes the link.
            HasMany(x => x.Patients).LazyLoad().Inverse();
            Table("NEW_PERSON");
        }
    }
}
