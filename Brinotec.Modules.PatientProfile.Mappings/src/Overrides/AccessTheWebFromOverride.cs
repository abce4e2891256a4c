/*
 * Maps the AccessTheWebFrom lookup entity onto a code/meaning table, replacing the automapper's
 * default identifier, name column and table name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class AccessTheWebFromOverride : IAutoMappingOverride<AccessTheWebFrom>
    {
        public void Override(AutoMapping<AccessTheWebFrom> mapping)
        {
            // CODE becomes the identifier, so each code value stands for one entity instance.
            mapping.Id(x => x.Id).Column("CODE");

            mapping.Map(x => x.Name).Column("MEANING");

            mapping.Table("INTERNET_ACCESS_METHOD_9000001_81C9000001_811_SOC_INTERNET_ACCESS_METHOD");
        }
    }
}
