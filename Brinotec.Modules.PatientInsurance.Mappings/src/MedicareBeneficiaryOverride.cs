/*
 * Maps the read-only MedicareBeneficiary lookup onto a table of code and meaning pairs, with CODE
 * as the identifier and MEANING as the name.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Modules.PatientInsurance.Models;

    public class MedicareBeneficiaryOverride : IAutoMappingOverride<MedicareBeneficiary>
    {
        public void Override(AutoMapping<MedicareBeneficiary> mapping)
        {
            // NHibernate treats these rows as immutable, so changes to loaded instances are never
            // written back.
            mapping.ReadOnly();

            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");

            mapping.Table("MEDICARE_ELIGIBLE_SOC_QMBSLMB");
        }
    }
}
