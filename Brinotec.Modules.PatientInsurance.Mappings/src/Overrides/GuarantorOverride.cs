/*
 * Maps Guarantor rows, with a key that uses the CompositeId custom type and a PO number that uses
 * NullStringType. Relation, employer, insurer and patient links use named columns, while Gender
 * uses the default convention, and each link gives null when its target row is missing.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class GuarantorOverride : IAutoMappingOverride<Guarantor>
    {
        public void Override(AutoMapping<Guarantor> mapping)
        {
            mapping.Id(x => x.ID)
                .CustomType<CompositeId>();

            mapping.Map(x => x.PoNumber)
                .CustomType<NullStringType>();

            mapping.References(x => x.Relation)
                .Column("RELATIONSHIP_TO_GUARANTOR")
                .NotFound.Ignore();

            mapping.References(x => x.Employer)
                .Column("GUARANTOR0_CHECKING_EMPLOYER_FILE")
                .NotFound.Ignore();

            mapping.References(x => x.Insurer)
                .Column("GUARANTOR0_CHECKING_IN_INSURER_FILE")
                .NotFound.Ignore();

            mapping.References(x => x.GuarantorPatient)
                .Column("GUARANTOR0_CHECKING_PATIENT_FILE")
                .NotFound.Ignore();

            mapping.References(x => x.Gender)
                .NotFound.Ignore();

            // Eligibility rows find their guarantor through a key column named like this table,
            // and NHibernate fills the camel-case backing field, so Guarantor needs that field.
            mapping.HasMany(x => x.Eligibilities)
                .KeyColumn("GUARANTOR_9000043C9000043_0101")
                .Access.CamelCaseField();

            mapping.Table("GUARANTOR_9000043C9000043_0101");
        }
    }
}
