/*
 * Maps guarantor entries to rows of GUARANTOR_9000043C9000043_0101, keyed by a RowId that a custom
 * generator fills, configured with the IEN column and the Guarantor property. Each entry points
 * back to its PatientGuarantor through the GUARANTOR column, which is also the key column of that
 * parent's entry collection. Entries also link through foreign-key columns to gender,
 * relationship, employer, insurer and patient rows. Eligibility children are owned by the entry,
 * and their key column carries the same name as this table.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class PatientGuarantorEntryMap : ClassMap<PatientGuarantorEntry>
    {
        public PatientGuarantorEntryMap()
        {
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy
                .Custom(typeof(CompositeIncrementGenerator), m =>
                {
                    m.AddParam("maxColumn", "IEN");
                    // "Guarantor" names the reference property mapped below as a plain string, so
                    // the compiler will not catch a rename of that property.
                    m.AddParam("keyProperty", "Guarantor");
                });

            Map(x => x.ReferenceNumber).Column("REFERENCE_NUMBER");
            Map(x => x.PoNumber).Column("PO_NUMBER");
            Map(x => x.DateOfBirth).Column("DATE_OF_BIRTH").CustomType<CacheDateType>();
            // NotFound.Ignore leaves the property null when the stored key matches no row, instead
            // of NHibernate throwing.
            References<PatientGuarantor>(x => x.Guarantor).Column("GUARANTOR").NotFound.Ignore();
            References<Sex>(x => x.Gender).Column("GENDER").Fetch.Select().NotFound.Ignore();
            References<Relationship>(x => x.Relation).Column("RELATIONSHIP_TO_GUARANTOR").Fetch.Select().NotFound.Ignore();
            References<Employer>(x => x.Employer).Column("GUARANTOR0_CHECKING_EMPLOYER_FILE").Fetch.Select().NotFound.Ignore();
            // Cascade.None means saving or deleting an entry never writes through to the insurer
            // record.
            References<InsurerGuarantor>(x => x.Insurer).Column("GUARANTOR0_CHECKING_IN_INSURER_FILE").Cascade.None().Fetch.Select().NotFound.Ignore();
            References<Patient>(x => x.Patient).Column("GUARANTOR0_CHECKING_PATIENT_FILE").NotFound.Ignore();

            // Inverse leaves the foreign key to the children's side, and AllDeleteOrphan deletes
            // an eligibility removed from this bag when the entry is flushed.
            HasMany(x => x.GuarantorEligibilities)
                .KeyColumn("GUARANTOR_9000043C9000043_0101")
                .Inverse()
                .Cascade.AllDeleteOrphan()
                .LazyLoad()
                .AsBag();

            Table("GUARANTOR_9000043C9000043_0101");
        }
    }
}
