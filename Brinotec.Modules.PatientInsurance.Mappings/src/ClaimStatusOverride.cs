/*
 * Maps the ClaimStatus lookup onto a code/meaning table: Id comes from CODE, Name from MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class ClaimStatusOverride : IAutoMappingOverride<ClaimStatus>
    {
        public void Override(AutoMapping<ClaimStatus> mapping) {
            mapping
                .Id(x => x.Id).Column("CODE");

            mapping
                .Map(x => x.Name).Column("MEANING");

            // Any many-to-one reference to ClaimStatus, such as the one in DateOfWcInjuryOverride,
            // joins against this table.
            mapping.Table("DATE_OF_WC_INJURY_9000042C9000042_11_SOC_CLAIM_STATUS");
        }
    }
}
