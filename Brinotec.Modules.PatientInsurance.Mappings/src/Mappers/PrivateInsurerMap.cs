/*
 * Maps PrivateInsurer rows of INSURER_9000006C9000006_11 as children of a PatientPrivateInsurance,
 * joined through PRIVATE_INSURANCE_ELIGIBLE, the same column PatientPrivateInsuranceMap uses as
 * its collection key. Lookups load by separate selects, and a linked policy holder is saved along
 * with the insurer row.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    #region Using Directives

    using Domain.Domain;

    using FluentNHibernate.Mapping;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    using NHibernate.Type;

    #endregion

    /// <summary>
    ///     The private insurer map.
    /// </summary>
    public class PrivateInsurerMap : ClassMap<PrivateInsurer>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PrivateInsurerMap" /> class.
        /// </summary>
        public PrivateInsurerMap()
        {
            // Same CompositeIncrementGenerator setup as the encounter map, here given the
            // PatientPrivateInsurance property mapped at the end of this constructor.
            this.Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "PatientPrivateInsurance"));

            this.Map(x => x.EligibilityStartDate).Column("ELIG__DATE").CustomType(typeof(CacheDateType));
            this.Map(x => x.EligibilityEndDate).Column("ELIG__END_DATE").CustomType(typeof(CacheDateType));
            this.Map(x => x.InsuredName).Column("NAME_OF_INSURED");
            // YesNoType stores the boolean as a 'Y' or 'N' character.
            this.Map(x => x.CardOnFile).Column("PI_CARD_COPY_ON_FILE").CustomType(typeof(YesNoType));
            this.Map(x => x.CardFilingDate).Column("DATE_PI_CC_WAS_OBTAINED").CustomType(typeof(CacheDateType));
            this.Map(x => x.PrimaryCareProvider).Column("PRIMARY_CARE_PROVIDER");
            this.Map(x => x.PolicyNumber).Column("POLICY_NUMBER");
            this.Map(x => x.MemberNumber).Column("MEMBER_NUMBER").CustomType(typeof(NullStringType));
            this.Map(x => x.PersonCode).Column("PERSON_CODE").CustomType(typeof(NullStringType));

            this.References<CoverageType>(x => x.CoverageType).Column("COVERAGE").Fetch.Select().NotFound.Ignore();
            // Cascade.None means saving this row never creates or updates the Insurer, so it must
            // already be persisted.
            this.References<Insurer>(x => x.Insurer).Column("INSURER").NotFound.Ignore().Cascade.None().Fetch.Select();
            // Cascade.SaveUpdate saves a new or changed PolicyHolderEntity along with this row, so
            // its generated Rowid can fill POLICY_HOLDER.
            this.References<PolicyHolderEntity>(x => x.PolicyHolder)
                .Column("POLICY_HOLDER")
                .Cascade.SaveUpdate()
                .NotFound.Ignore();

            this.References<Relationship>(x => x.RelationshipToInsured).Column("RELATIONSHIP").Fetch.Select().NotFound.Ignore();

            // The parent's collection is Inverse, so only this reference sets
            // PRIVATE_INSURANCE_ELIGIBLE.
            this.References<PatientPrivateInsurance>(x => x.PatientPrivateInsurance)
                .Column("PRIVATE_INSURANCE_ELIGIBLE")
                .NotFound.Ignore();

            this.Table("INSURER_9000006C9000006_11");
        }

        #endregion
    }
}
