namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    #region Using Directives

    using Domain.Domain;

    using FluentNHibernate.Mapping;

    #endregion

    /// <summary>
    ///     The prior auth patient map.
    /// </summary>
    public class PriorAuthPatientMap : ClassMap<PriorAuthPatient>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PriorAuthPatientMap" /> class.
        /// </summary>
        public PriorAuthPatientMap()
        {
            // Assigned means the IEN must be set by the caller; NHibernate will not generate it.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Assigned();
            // Authorizations are found through their PATIENT_NAME column, the same column
            // PatientPriorAuthorization maps to its Patient reference.
            this.HasMany(x => x.PatientPriorAuthorizations)
                .KeyColumn("PATIENT_NAME")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();
            this.Table("VA_PATIENT");
        }

        #endregion
    }
}
