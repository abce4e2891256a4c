/*
 * Adjusts how automapping maps CoverageType: IEN becomes the key, two columns go through custom
 * user types, and both references give null rather than failing when the target row is missing.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class CoverageTypeOverride : IAutoMappingOverride<CoverageType>
    {
        public void Override(AutoMapping<CoverageType> mapper)
        {
            mapper.Id(x => x.ID)
                .Column("IEN");

            mapper.Map(x => x.SupplementalToMedicare)
                .Column("SUPPLEMENTAL_TO_MEDICARE_YN")
                .CustomType<ZeroOneType>();

            mapper.Map(x => x.InactiveDate)
                .Column("INACTIVE_DATE")
                .CustomType<CacheDateType>();

            mapper.References(x => x.PlanType)
                .Column("PLAN_TYPE")
                .NotFound.Ignore();

            // No column is named here, so automapping conventions choose the foreign-key column
            // for Insurer.
            mapper.References(x => x.Insurer)
                .NotFound.Ignore();
        }
    }
}
