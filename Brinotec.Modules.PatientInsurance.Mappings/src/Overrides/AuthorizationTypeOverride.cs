/*
 * Maps the AuthorizationType lookup onto a code/meaning table, with CODE as the identifier and
 * MEANING as the display name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class AuthorizationTypeOverride : IAutoMappingOverride<AuthorizationType>
    {
        public void Override(AutoMapping<AuthorizationType> mapping)
        {
            // The key comes from CODE instead of the automapped default Id column.
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            mapping.Table("ENCOUNTER_DATE_9000046C9000046_11_SOC_AUTHORIZATION_TYPE");
        }
    }
}
