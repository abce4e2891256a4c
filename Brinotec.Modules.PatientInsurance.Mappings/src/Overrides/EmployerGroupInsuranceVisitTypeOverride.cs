/*
 * Maps each visit-type row of an employer group insurance, keyed by ROWID, with a group number
 * specific to that visit type.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class EmployerGroupInsuranceVisitTypeOverride : IAutoMappingOverride<EmployerGroupInsuranceVisitType>
    {
        public void Override(AutoMapping<EmployerGroupInsuranceVisitType> mapper)
        {
            mapper.Table("VISIT_TYPE_9999999_77c9999999_7711");

            mapper.Id(x => x.ID)
                .Column("ROWID");

            mapper.Map(x => x.GroupNumberVisitSpecific)
                .Column("GROUP_NUMBER_VISIT_SPECIFIC");

            // A VISIT_TYPE value with no matching row gives a null VisitType instead of an
            // exception.
            mapper.References(x => x.VisitType)
                .Column("VISIT_TYPE")
                .NotFound.Ignore();
        }
    }
}
