/*
 * Maps the RailroadBeneficiary lookup onto a code/meaning table: Id from CODE, Name from MEANING.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class RailroadBeneficiaryOverride : IAutoMappingOverride<RailroadBeneficiary>
    {
        public void Override(AutoMapping<RailroadBeneficiary> mapping) {
            // Read-only, so changes on loaded instances are not written back.
            mapping.ReadOnly();
            mapping
                .Id(x => x.Id).Column("CODE");
            mapping
                .Map(x => x.Name).Column("MEANING");
            // RailroadEligibleOverride loads its Beneficiary from this table through the QMBSLMB
            // column.
            mapping.Table("RAILROAD_ELIGIBLE_SOC_QMBSLMB");
        }
    }
}
