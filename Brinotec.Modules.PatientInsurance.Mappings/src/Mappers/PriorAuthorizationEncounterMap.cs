/*
 * Maps PriorAuthorizationEncounter rows of ENCOUNTER_DATE_9000046C9000046_11 as children of a
 * PatientPriorAuthorization, linked through the PRIOR_AUTHORIZATIONS column that
 * PatientPriorAuthorizationMap uses as its collection key. Each encounter in turn owns contact and
 * additional-day collections keyed by this table's name, and saves cascade down from the
 * authorization to them.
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
    ///     PriorAuthorizationEncounter is a Mirror Class to file 9000046C.9000046_11
    /// </summary>
    public class PriorAuthorizationEncounterMap : ClassMap<PriorAuthorizationEncounter>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PriorAuthorizationEncounterMap" /> class.
        /// </summary>
        public PriorAuthorizationEncounterMap()
        {
            // CompositeIncrementGenerator receives the IEN column and the
            // PatientPriorAuthorization property as parameters; keep the property name in step
            // with the reference mapped below.
            this.Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "PatientPriorAuthorization"));

            // The parent's collection is Inverse, so only this reference writes
            // PRIOR_AUTHORIZATIONS; adding an encounter to the parent's list alone leaves the
            // column null.
            this.References<PatientPriorAuthorization>(x => x.PatientPriorAuthorization).Column("PRIOR_AUTHORIZATIONS").NotFound.Ignore();

            this.References<AuthorizationType>(x => x.AuthorizationType).Column("AUTHORIZATION_TYPE").Fetch.Select().NotFound.Ignore();

            this.References<Insurer>(x => x.InsuranceCompany).Column("INSURANCE_COMPANY").Fetch.Select().NotFound.Ignore();

            this.References<AuthorizationStatus>(x => x.AuthorizationStatus).Column("AUTHORIZATION_STATUS").Fetch.Select().NotFound.Ignore();

            this.Map(x => x.ServiceCategory).Column("SERVICE_CATEGORY").CustomType(typeof(NullStringType));

            this.Map(x => x.EncounterDate).Column("ENCOUNTER_DATE").CustomType(typeof(CacheDateType));

            this.Map(x => x.AdmissionVisitDate).Column("ACTUAL_ADMISSIONVISIT_DATE").CustomType(typeof(CacheDateType));

            this.Map(x => x.PreAuthDate).Column("PREAUTH_DATE").CustomType(typeof(CacheDateType));

            this.Map(x => x.PreAuthNumber).Column("PREAUTH_NUMBER");

            this.Map(x => x.AuthorizedDays).Column("AUTHORIZED_DAYS");

            this.Map(x => x.MaxDollarAmount).Column("MAX_DOLLAR_AMOUNT");

            this.Map(x => x.AuthorizedVisits).Column("AUTHORIZED_VISITS");

            // Not.Insert leaves ENCOUNTER_NOTES out of the INSERT, so notes set on a new encounter
            // are stored only by a later update.
            this.Map(x => x.EncounterNotes).Column("ENCOUNTER_NOTES").Not.Insert();

            // Both child collections are keyed by a column named after this table, which their own
            // inverse mappings must write.
            this.HasMany(x => x.AuthorizationContacts)
                .KeyColumn("ENCOUNTER_DATE_9000046C9000046_11")
                .Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();

            this.HasMany(x => x.AdditionalDaysAuthorizeds)
                .KeyColumn("ENCOUNTER_DATE_9000046C9000046_11")
                .Inverse().Cascade.SaveUpdate().LazyLoad().AsBag();

            this.Table("ENCOUNTER_DATE_9000046C9000046_11");
        }

        #endregion
    }
}
