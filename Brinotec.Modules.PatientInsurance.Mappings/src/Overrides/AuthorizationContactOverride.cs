/*
 * Only changes the table name for AuthorizationContact; its key and all of its columns are left to
 * the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class AuthorizationContactOverride : IAutoMappingOverride<AuthorizationContact>
    {
        public void Override(AutoMapping<AuthorizationContact> mapping)
        {
            mapping.Table("AUTHORIZATION_CONTACTS_9000046_11C9000046_1101");
        }
    }
}
