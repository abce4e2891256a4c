/*
 * Maps two flag properties of PatientResidence through custom NHibernate types, which translate
 * the stored column values into the property values.
 */
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class PatientResidenceOverride : IAutoMappingOverride<PatientResidence>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<PatientResidence> mapping)
        {
            // Each custom type owns its conversion, so a change in what a stored value means
            // belongs in that type.
            mapping.Map(x => x.Inactive).Column("INACTIVE_FLAG").CustomType(typeof(InactiveNullType));
            mapping.Map(x => x.PharmacyBenefit).Column("NA_TO_PHARMACY_BENEFITS").CustomType(typeof(YesNullType));
        }
    }
}
