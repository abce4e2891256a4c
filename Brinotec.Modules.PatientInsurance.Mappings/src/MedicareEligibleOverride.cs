/*
 * Maps MedicareEligible as a read-only entity that links to beneficiary, insurer and suffix rows.
 * It also pulls two values from other tables through SQL formulas keyed on its own PATIENT_NAME
 * column, and it owns the MedicareEligibility rows whose MEDICARE_ELIGIBLE column points back to
 * it.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings
{
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Common.Models;
    using Brinotec.Modules.PatientInsurance.Models;

    public class MedicareEligibleOverride : IAutoMappingOverride<MedicareEligible>
    {
        public void Override(AutoMapping<MedicareEligible> mapping)
        {
            mapping.ReadOnly();

            mapping.References(x => x.Beneficiary)
                .Column("QMBSLMB").NotFound.Ignore();

            mapping.References(x => x.Insurer)
               .Column("INSURER_POINTER").NotFound.Ignore();


            mapping.References(x => x.Suffix).NotFound.Ignore();


            // TOP(1) with ORDER BY RowId DESC picks the matching row with the highest RowId.
            // CacheDateType then converts that value into the property.
            mapping.Map(x => x.MgrSigObtained)
            .Formula("(select TOP(1)q.IMP_MSG_FORM_MCR_SIG_OBTAINED from BMW.IMP_MSG_FORM_MCR_SIG_OBTAINED_9000003C9000003_01201 q where q.MEDICARE_ELIGIBLE=PATIENT_NAME order by q.RowId DESC)").CustomType<CacheDateType>();

            // Looks up the PATIENT row whose ROWID equals this row's PATIENT_NAME. Formula
            // properties are computed on load and never written.
            mapping.Map(x => x.MedReleaseDate)
                .Formula("(select p.OUTPT_MEDRR_RELEASE_DATE from BMW.PATIENT p where p.ROWID=PATIENT_NAME)");

            // NHibernate fills the collection through its camelCase backing field rather than the
            // property setter.
            mapping.HasMany(x => x.Eligibilities)
                .KeyColumn("MEDICARE_ELIGIBLE")
                .Access.CamelCaseField();

        }
    }
}
