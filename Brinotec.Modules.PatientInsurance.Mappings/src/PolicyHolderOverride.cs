/*
 * Maps the writable PolicyHolder entity. It renames the holder's name, address and phone columns
 * and links company, state, coverage type, group, sex, employment status and employer rows, each
 * of which loads as null when its key has no matching row. Active is left unmapped.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;

    public class PolicyHolderOverride : IAutoMappingOverride<PolicyHolder>
    {
        public void Override(AutoMapping<PolicyHolder> mapping)
        {
            mapping.Map(x => x.PolicyHolderName).Column("NAME_OF_POLICY_HOLDER");

            // The address parts sit in separate HOLDERS_ADDRESS__ columns, and State is mapped
            // below as a reference rather than as text.
            mapping.Map(x => x.Street).Column("HOLDERS_ADDRESS__STREET");
            mapping.Map(x => x.City).Column("HOLDERS_ADDRESS__CITY");
            mapping.Map(x => x.Zip).Column("HOLDERS_ADDRESS__ZIP");
            mapping.Map(x => x.HolderPhoneNumber).Column("HOLDERS_TELEPHONE_NUMBER");

            // InsuranceCompany and CoverageType give no column, so the automapping conventions
            // pick the foreign key names.
            mapping.References(x => x.InsuranceCompany).NotFound.Ignore();
            mapping.References(x => x.State).Column("HOLDERS_ADDRESS__STATE").NotFound.Ignore();

            mapping.References(x => x.CoverageType).NotFound.Ignore();
            mapping.References(x => x.Group).Column("GROUP_NAME").NotFound.Ignore();

            mapping.References(x => x.Sex).Column("POLICY_HOLDERS_SEX").NotFound.Ignore();
            mapping.References(x => x.EmploymentStatus).Column("HOLDERS_EMPLOYMENT_STATUS").NotFound.Ignore();

            mapping.References(x => x.Employer).Column("EMPLOYER").NotFound.Ignore().NotFound.Ignore();

            // Active has no column, so it is neither loaded nor saved.
            mapping.IgnoreProperty(x => x.Active);
        }
    }
}
