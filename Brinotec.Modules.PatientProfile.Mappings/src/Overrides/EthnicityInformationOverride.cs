/*
 * Points EthnicityInformation at its table and binds each of its four properties to an explicitly
 * named column, so none of them rely on the automapper's naming.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class EthnicityInformationOverride : IAutoMappingOverride<EthnicityInformation>
    {
        public void Override(AutoMapping<EthnicityInformation> mapping)
        {
            mapping.Table("ETHNICITY_INFORMATION_2c2_06");
            // Each id column has its display name stored beside it in the same row, so no join is
            // needed to show the name.
            mapping.Map(x => x.EthnicityId).Column("ETHNICITY_INFORMATION");
            mapping.Map(x => x.EthnicityName).Column("ETHNICITY_INFORMATION_NAME");
            mapping.Map(x => x.CollectionMethodId).Column("METHOD_OF_COLLECTION");
            mapping.Map(x => x.CollectionMethodName).Column("METHOD_OF_COLLECTION_NAME");
        }
    }
}
