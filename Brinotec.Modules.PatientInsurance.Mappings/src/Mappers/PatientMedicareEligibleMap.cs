/*
 * Maps the Medicare_Eligible table, with at most one row per patient because IEN is copied from
 * the referenced Patient's identifier. Scalar columns hold the Medicare number, card-on-file flag
 * and dates. Insurer, suffix and beneficiary lookups are fetched with separate selects. Two child
 * collections hang off the MEDICARE_ELIGIBLE column: signatures, which are saved with the parent
 * but not deleted with it, and eligibility periods, which the parent fully owns.
 */
using Brinotec.Common.Models;
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Models;
using NHibernate.Type;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class PatientMedicareEligibleMap : ClassMap<PatientMedicareEligible>
    {
        public PatientMedicareEligibleMap()
        {
            // The key is read from the Patient property at insert, so each row shares its
            // patient's identifier.
            Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");

            Map(x => x.MedicareNumber).Column("MEDICARE_NUMBER");
            Map(x => x.Updated).Column("DATE_OF_LAST_UPDATE").CustomType<CacheDateType>();
            Map(x => x.PrimaryCareProvider).Column("PRIMARY_CARE_PROVIDER");
            // YesNoType stores the boolean as a 'Y' or 'N' character.
            Map(x => x.CardOnFile).Column("MEDICARE_CARD_COPY_ON_FILE").CustomType<YesNoType>();
            Map(x => x.CardFilingDate).Column("DATE_MEDICARE_CC_WAS_OBTAINED").CustomType<CacheDateType>();
            Map(x => x.MedicareName).Column("MEDICARE_NAME");
            Map(x => x.MedicareDateOfBirth).Column("MEDICARE_DATE_OF_BIRTH").CustomType<CacheDateType>();

            // References/Joins
            References<Patient>(x => x.Patient).Column("PATIENT_NAME").Fetch.Select().NotFound.Ignore();
            References<Insurer>(x => x.Insurer).Column("INSURER_POINTER").Fetch.Select().NotFound.Ignore();
            References<MedicareSuffix>(x => x.Suffix).Column("SUFFIX").Fetch.Select().NotFound.Ignore();
            References<MedicareBeneficiary>(x => x.Beneficiary).Column("QMBSLMB").Fetch.Select().NotFound.Ignore();
            HasMany(x => x.SigObtained)
                .KeyColumn("MEDICARE_ELIGIBLE")
                .NotFound.Ignore()
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();

            // Removing a period from this bag deletes its row on flush, because of
            // AllDeleteOrphan.
            HasMany(x => x.MedicareEligiblities)
                .AsBag()
                .KeyColumn("MEDICARE_ELIGIBLE")
                .LazyLoad()
                .Inverse()
                .Cascade.AllDeleteOrphan()
                .OrderBy("ELIG__DATE DESC");

            Table("Medicare_Eligible");
        }
    }
}
