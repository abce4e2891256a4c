/*
 * Adjusts the automapped DateOfThirdPartyInjury entity with a custom-typed identifier, two
 * optional many-to-one links and an explicit table name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class DateOfThirdPartyInjuryOverride : IAutoMappingOverride<DateOfThirdPartyInjury>
    {
        public void Override(AutoMapping<DateOfThirdPartyInjury> mapping) {
            // The ID is converted by the CompositeId custom type instead of the automapper's
            // default identifier handling.
            mapping.Id(x => x.ID).CustomType(typeof(CompositeId));
            // NotFound.Ignore loads GroupInsurance as null when GROUP_NAME matches no row, instead
            // of failing the load.
            mapping.References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            // No column is given, so the foreign key column name comes from the automapping
            // conventions.
            mapping.References(x => x.Insurer).NotFound.Ignore();
            mapping.Table("DATE_OF_INJURY_9000041C9000041_0101");
        }
    }
}
