/*
 * Customizes the automapped DateOfWcInjury entity with a custom-typed ID, explicit columns for the
 * injury date and attorney name, and four many-to-one lookups that tolerate dangling keys.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class DateOfWcInjuryOverride : IAutoMappingOverride<DateOfWcInjury>
    {
        public void Override(AutoMapping<DateOfWcInjury> mapping) {
            // The ID is converted through the CompositeId custom type rather than the default
            // identifier mapping.
            mapping.Id(x => x.ID).CustomType(typeof (CompositeId));

            mapping
                .Map(x => x.DateOfInjury).Column("DATE_OF_WC_INJURY");
            mapping
                .Map(x => x.PatientsAttorney).Column("NAME_OF_PATIENTS_ATTORNEY");
            // ENTITY and GROUP_NAME hold the keys of the insurer and group insurance; a key with
            // no matching row loads as null.
            mapping.References<Insurer>(x => x.Insurer).Column("ENTITY").NotFound.Ignore();
            mapping.References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();

            // These two use convention-derived column names; ClaimStatus resolves against the
            // table set in ClaimStatusOverride.
            mapping.References(x => x.PatientsEmployer).NotFound.Ignore();
            mapping.References(x => x.ClaimStatus).NotFound.Ignore();
            mapping.Table("DATE_OF_WC_INJURY_9000042C9000042_11");
        }
    }
}
