/*
 * Maps PolicyHolderEntity onto the POLICY_HOLDER table with a database-generated Rowid key. Most
 * text and all date columns go through NullStringType or CacheDateType, and each lookup (insurer,
 * coverage, group, sex, state, employment status, employer, patient) is a many-to-one reference
 * that loads as null when its row is missing. PrivateInsurerMap points at these rows through its
 * POLICY_HOLDER column and cascades saves into them.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    #region Using Directives

    using Domain.Domain;

    using FluentNHibernate.Mapping;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Models;

    #endregion

    /// <summary>
    ///     The policy holder map.
    /// </summary>
    public class PolicyHolderEntityMap : ClassMap<PolicyHolderEntity>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PolicyHolderEntityMap" /> class.
        /// </summary>
        public PolicyHolderEntityMap()
        {
            this.Id(x => x.Id).Column("Rowid").GeneratedBy.Identity(); // identity, sequence, hilo, seqhilo, uuid, guid, native, assigned, foreign and select
            this.Map(x => x.NameOfPolicyHolder).Column("NAME_OF_POLICY_HOLDER");
            this.Map(x => x.PolicyNumber).Column("POLICY_NUMBER");
            // Street, city, zip, telephone and card name use NullStringType, while the holder name
            // and policy number use the default string mapping, so check which group a new text
            // column belongs to.
            this.Map(x => x.HoldersAddressStreet).Column("HOLDERS_ADDRESS__STREET").CustomType(typeof(NullStringType));
            this.Map(x => x.HoldersAddressCity).Column("HOLDERS_ADDRESS__CITY").CustomType(typeof(NullStringType));
            this.Map(x => x.HoldersAddressZip).Column("HOLDERS_ADDRESS__ZIP").CustomType(typeof(NullStringType));
            this.Map(x => x.HoldersTelephoneNumber).Column("HOLDERS_TELEPHONE_NUMBER").CustomType(typeof(NullStringType));
            // Effective, expiration and birth dates are read and written through CacheDateType
            // rather than a default date mapping.
            this.Map(x => x.EffectiveDate).Column("EFFECTIVE_DATE").CustomType<CacheDateType>();
            this.Map(x => x.ExpirationDate).Column("EXPIRATION_DATE").CustomType<CacheDateType>();

            this.Map(x => x.DateOfBirth).Column("DATE_OF_BIRTH").CustomType<CacheDateType>();
            this.Map(x => x.CardName).Column("CARD_NAME").CustomType(typeof(NullStringType));

            // Fetch.Select loads each referenced row with its own query instead of a join, and
            // NotFound.Ignore turns a pointer to a missing row into null instead of an error.
            this.References<Patient>(x => x.PatientPointer).Column("PATIENT_POINTER").Fetch.Select().NotFound.Ignore();
            // Cascade.None keeps saves of a policy holder from touching the Insurer, so a new
            // insurer must be saved on its own before it is referenced here.
            this.References<Insurer>(x => x.InsuranceCompany).Column("INSURANCE_COMPANY").Fetch.Select().Cascade.None().NotFound.Ignore();
            this.References<CoverageType>(x => x.CoverageType)
                .Column("COVERAGE_TYPE")
                .Fetch.Select()
                .NotFound.Ignore();
            // GroupName sets no fetch mode, so unlike most references here it follows the default
            // many-to-one fetching.
            this.References<EmployerGroupInsurance>(x => x.GroupName)
                .Column("GROUP_NAME")
                .NotFound.Ignore();

            this.References<Sex>(x => x.PolicyHoldersSex)
                .Column("POLICY_HOLDERS_SEX")
                .Fetch.Select()
                .NotFound.Ignore();
            this.References<State>(x => x.HoldersAddressState)
                .Column("HOLDERS_ADDRESS__STATE")
                .Fetch.Select()
                .NotFound.Ignore();
            this.References<EmploymentStatus>(x => x.HoldersEmploymentStatus)
                .Column("HOLDERS_EMPLOYMENT_STATUS")
                .NotFound.Ignore().Fetch.Select();
            this.References<Employer>(x => x.Employer)
                .Column("EMPLOYER")
                .NotFound.Ignore().Fetch.Select();
            this.Table("POLICY_HOLDER");
        }

        #endregion
    }
}
