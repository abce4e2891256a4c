/*
 * Only ServiceCategory.Code is overridden, to read the ABBREVIATION column. Table, id and other
 * members keep their automapped defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ServiceCategoryOverride : IAutoMappingOverride<ServiceCategory>
    {
        public void Override(AutoMapping<ServiceCategory> mapping)
        {
            mapping.Map(x => x.Code).Column("ABBREVIATION");
        }
    }
}
