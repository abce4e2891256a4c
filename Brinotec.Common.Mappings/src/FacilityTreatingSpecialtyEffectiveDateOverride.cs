/*
 * Sets the table for FacilityTreatingSpecialtyEffectiveDate and converts Active through a custom
 * type. Everything else follows the automapper's conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

namespace Brinotec.Common.Mappings.Overrides
{
    public class FacilityTreatingSpecialtyEffectiveDateOverride : IAutoMappingOverride<FacilityTreatingSpecialtyEffectiveDate>
    {
        public void Override(AutoMapping<FacilityTreatingSpecialtyEffectiveDate> mapping)
        {
            mapping.Table("EFFECTIVE_DATE_45_7C45_702");

            // ZeroOneType from the infrastructure extensions handles reading and writing Active,
            // in place of NHibernate's default handling for the property's type.
            mapping.Map(x => x.Active).CustomType(typeof (ZeroOneType));
        }
    }
}
