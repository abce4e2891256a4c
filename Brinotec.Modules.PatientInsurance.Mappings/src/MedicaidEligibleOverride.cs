/*
 * Maps the MedicaidEligible record: insured name and card-on-file details, several lookups that
 * load as null when their key matches no row, and a child collection of eligibility rows.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class MedicaidEligibleOverride : IAutoMappingOverride<MedicaidEligible>
    {
        public void Override(AutoMapping<MedicaidEligible> mapping) {
            // Read-only, so NHibernate does not persist changes to these records.
            mapping.ReadOnly();
            mapping.Map(x => x.InsuredName).Column("NAME_OF_INSURED");
            mapping.Map(x => x.CardOnFile).Column("MEDICAID_CARD_COPY_ON_FILE");
            mapping.Map(x => x.CardFilingDate).Column("DATE_MCD_CC_WAS_OBTAINED");
            // Insurer and Plan both point to Insurer, through different columns: INSURER_POINTER
            // and PLAN_NAME.
            mapping.References<Insurer>(x => x.Insurer).Column("INSURER_POINTER").NotFound.Ignore();
            mapping.References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();
            mapping.References<Insurer>(x => x.Plan).Column("PLAN_NAME").NotFound.Ignore();
            // These three have no explicit column, so the conventions pick the foreign key names.
            mapping.References(x => x.State).NotFound.Ignore();
            mapping.References(x => x.RelationshipToInsured).NotFound.Ignore();
            mapping.References(x => x.SexOfInsured).NotFound.Ignore();
            // Eligibilities are child rows whose MEDICAID_ELIGIBLE column holds this entity's key;
            // NHibernate fills the camel-cased backing field instead of calling the property.
            mapping.HasMany(x => x.Eligibilities).KeyColumn("MEDICAID_ELIGIBLE").Access.CamelCaseField();
        }
    }
}
