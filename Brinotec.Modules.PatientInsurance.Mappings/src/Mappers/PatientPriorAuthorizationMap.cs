namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    #region Using Directives

    using Domain.Domain;

    using FluentNHibernate.Mapping;

    using Brinotec.Common.Models;

    #endregion

    /// <summary>
    ///     The prior authorization map.
    /// </summary>
    public class PatientPriorAuthorizationMap : ClassMap<PatientPriorAuthorization>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PatientPriorAuthorizationMap" /> class.
        /// </summary>
        public PatientPriorAuthorizationMap()
        {
            // Rows get their key from the database on insert, so a new authorization has no Id
            // until the session flushes it.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Identity(); // NHibernate supports map-style, short names for the identity generator: identity, sequence, hilo, seqhilo, uuid, guid, native, assigned, foreign and select.
            this.References<Patient>(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();

            // Inverse means the encounter side owns the PRIOR_AUTHORIZATIONS column; each
            // encounter must have its PatientPriorAuthorization set or the link is not written.
            this.HasMany(x => x.PriorAuthorizationEncounters).KeyColumn("PRIOR_AUTHORIZATIONS").Inverse().Cascade.SaveUpdate().LazyLoad()
                .AsBag();
            this.Table("PRIOR_AUTHORIZATIONS");
        }

        #endregion
    }
}
