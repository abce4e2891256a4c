/*
 * Maps an injury claim under a third-party liability record to
 * DATE_OF_INJURY_9000041C9000041_0101, keyed by a RowId from the custom composite generator
 * configured with IEN and the ThirdPartyLiability property. The THIRD_PARTY_LIABILITY column ties
 * each row to its parent. Insurer and group-insurance columns resolve to lookup objects, left null
 * when the key matches no row. The remaining fields are plain columns: injury, work, disability
 * and coverage dates go through CacheDateType. Most text fields go through NullStringType, while
 * notes, attorney, policy number and responsible party name use the default string mapping.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using FluentNHibernate.Mapping;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class ThirdPartyInjuryMap : ClassMap<ThirdPartyInjury>
    {
        public ThirdPartyInjuryMap()
        {
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy
                .Custom(typeof(CompositeIncrementGenerator), m =>
                {
                    m.AddParam("maxColumn", "IEN");
                    // This string must match the ThirdPartyLiability reference property below, and
                    // a rename will not be caught by the compiler.
                    m.AddParam("keyProperty", "ThirdPartyLiability");
                });

            // joins
            References<ThirdPartyLiability>(x => x.ThirdPartyLiability).Column("THIRD_PARTY_LIABILITY").NotFound.Ignore();
            // Only the insurer is loaded with a separate select here, while the liability and
            // group references keep the default fetch strategy.
            References<Insurer>(x => x.Insurer).Column("INSURER").Fetch.Select().NotFound.Ignore();
            References<EmployerGroupInsurance>(x => x.GroupInsurance).Column("GROUP_NAME").NotFound.Ignore();

            Map(x => x.ContactInfo).Column("CONTACT_INFO").CustomType<NullStringType>();
            Map(x => x.CauseOfInjury).Column("CAUSE_OF_INJURY").CustomType<NullStringType>();
            Map(x => x.ClaimNumber).Column("CLAIM_NUMBER").CustomType<NullStringType>();
            Map(x => x.DateLastWorked).Column("DATE_LAST_WORKED").CustomType<CacheDateType>();
            Map(x => x.DateOfInjury).Column("DATE_OF_INJURY").CustomType<CacheDateType>();
            Map(x => x.DescriptionOfInjury).Column("DESCRIPTION_OF_INJURY").CustomType<NullStringType>();
            Map(x => x.DisabilityEndDate).Column("DISABILITY_END_DATE").CustomType<CacheDateType>();
            Map(x => x.DisabilityStartDate).Column("DISABILITY_START_DATE").CustomType<CacheDateType>();
            Map(x => x.EffectiveDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
            Map(x => x.EndingDate).Column("ENDING_DATE").CustomType<CacheDateType>();
            Map(x => x.Notes).Column("NOTES");
            Map(x => x.PatientsAttorney).Column("PATIENTS_ATTORNEY");
            Map(x => x.PolicyNumber).Column("POLICY_NUMBER");
            Map(x => x.ResponsiblePartyName).Column("RESPONSIBLE_PARTY_NAME");
            Map(x => x.ResponsiblePartySsn).Column("RESPONSIBLE_PARTY_SSN").CustomType<NullStringType>();
            Map(x => x.WorkReturnAuthDate).Column("WORK_RETURN_AUTH_DATE").CustomType<CacheDateType>();

            Table("DATE_OF_INJURY_9000041C9000041_0101");
        }
    }
}
