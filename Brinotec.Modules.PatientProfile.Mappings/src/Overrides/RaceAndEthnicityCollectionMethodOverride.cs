/*
 * Reads RaceAndEthnicityCollectionMethod's Code from the Abbreviation column and leaves every
 * other member of the entity to the automapping conventions.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.PatientProfile.Models;

    public class RaceAndEthnicityCollectionMethodOverride : IAutoMappingOverride<RaceAndEthnicityCollectionMethod>
    {
        public void Override(AutoMapping<RaceAndEthnicityCollectionMethod> mapping)
        {
            mapping.Map(x => x.Code).Column("Abbreviation");
        }
    }
}
