/*
 * Remaps SSNVerificationStatus to the ssn_status table and reads its Name from the DESCRIPTION
 * column, leaving other members to automapping.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class SSNVerificationStatusOverride : IAutoMappingOverride<SSNVerificationStatus>
    {
        public void Override(AutoMapping<SSNVerificationStatus> mapping)
        {
            mapping.Map(x => x.Name).Column("DESCRIPTION");
            mapping.Table("ssn_status");
        }
    }
}
