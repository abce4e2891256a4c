/*
 * Maps AssignmentOfBenefits to its table. It is not marked read-only, so NHibernate can write its
 * changes back.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class AssignmentOfBenefitsOverride : IAutoMappingOverride<AssignmentOfBenefits>
    {
        public void Override(AutoMapping<AssignmentOfBenefits> mapping)
        {
            mapping.Table("ASSIGN_BENEFITS_OBTAINED_DATE_9000001C9000001_71");
            // A Patient key with no matching row loads as null.
            mapping.References(x => x.Patient).NotFound.Ignore();
        }
    }
}
