/*
 * Maps RaceInformation to RACE_INFORMATION_2c2_02, where the race and the collection method each
 * appear as a value column plus a matching _NAME column.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Modules.PatientProfile.Models;

    public class RaceInformationOverride : IAutoMappingOverride<RaceInformation>
    {
        public void Override(AutoMapping<RaceInformation> mapping)
        {
            mapping.Table("RACE_INFORMATION_2c2_02");
            mapping.Map(x => x.RaceId).Column("RACE_INFORMATION");
            mapping.Map(x => x.RaceName).Column("RACE_INFORMATION_NAME");
            // The collection method is held as plain values here, not as a reference to another
            // entity.
            mapping.Map(x => x.CollectionMethodId).Column("METHOD_OF_COLLECTION");
            mapping.Map(x => x.CollectionMethodName).Column("METHOD_OF_COLLECTION_NAME");
        }
    }
}
