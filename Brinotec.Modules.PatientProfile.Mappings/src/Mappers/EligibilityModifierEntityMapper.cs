/*
 * Maps eligibility modifier lookup rows, with a database-generated IEN key, a description and a
 * type.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class EligibilityModifierEntityMapper : ClassMap<EligibilityModifierEntity>
    {
        public EligibilityModifierEntityMapper()
        {
            Table("ELIGIBILITY_MODIFIERS");

            Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // The description goes through NullStringType, while Type uses the default mapping for
            // its property type.
            Map(x => x.ModifierDescription).Column("MODIFIER_DESCRIPTION").CustomType<NullStringType>();
            Map(x => x.Type).Column("TYPE");
        }
    }
}
