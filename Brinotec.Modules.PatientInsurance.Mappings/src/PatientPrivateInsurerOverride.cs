/*
 * Maps the writable PatientPrivateInsurer entity onto an insurer table. It uses a CompositeId
 * identifier and renames the eligibility, insured-name and card columns. It links patient,
 * relationship, policy holder, insurer and coverage rows, and any of these loads as null when its
 * key matches nothing. Three convenience properties are left unmapped.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Infrastructure;
    using Brinotec.Common.Models;

    using Brinotec.Modules.PatientInsurance.Models;

    public class PatientPrivateInsurerOverride : IAutoMappingOverride<PatientPrivateInsurer>
    {
        public void Override(AutoMapping<PatientPrivateInsurer> mapping)
        {
            mapping.Id(x => x.ID).CustomType<CompositeId>();

            // The column names ELIG__DATE and ELIG__END_DATE match those used for
            // MedicareEligibility, with the double underscore kept as written.
            mapping.Map(x => x.EligibilityStartDate).Column("ELIG__DATE");
            mapping.Map(x => x.EligibilityEndDate).Column("ELIG__END_DATE");
            mapping.Map(x => x.InsuredName).Column("NAME_OF_INSURED");

            // The patient link is stored in PRIVATE_INSURANCE_ELIGIBLE, not in a conventionally
            // named column.
            mapping.References(x => x.Patient)
                .Column("PRIVATE_INSURANCE_ELIGIBLE").NotFound.Ignore();

            mapping.Map(x => x.CardOnFile).Column("PI_CARD_COPY_ON_FILE");
            mapping.Map(x => x.CardFilingDate).Column("DATE_PI_CC_WAS_OBTAINED");

            mapping.References(x => x.RelationshipToInsured).Column("RELATIONSHIP").NotFound.Ignore();
            mapping.References(x => x.PolicyHolder).NotFound.Ignore();
            mapping.References(x => x.Insurer).NotFound.Ignore();

            mapping.References(x => x.Coverage).NotFound.Ignore();

            // PatientKey, Active and PatientName have no column, so NHibernate neither loads nor
            // persists them.
            mapping.IgnoreProperty(x => x.PatientKey);
            mapping.IgnoreProperty(x => x.Active);
            mapping.IgnoreProperty(x => x.PatientName);

            mapping.Table("INSURER_9000006C9000006_11");
        }
    }
}
