/*
 * Maps PatientPrivateInsurance onto the PRIVATE_INSURANCE_ELIGIBLE table, sharing its key with the
 * owning Patient and exposing its PrivateInsurer rows as a child collection that saves cascade
 * into.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Domain.Domain;

    using FluentNHibernate.Mapping;

    using Brinotec.Common.Models;

    /// <summary>
    ///     The patient insurance map.
    /// </summary>
    public class PatientPrivateInsuranceMap : ClassMap<PatientPrivateInsurance>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="PatientPrivateInsuranceMap" /> class.
        /// </summary>
        public PatientPrivateInsuranceMap()
        {
            // Foreign takes the id from the Patient property at save time, so Patient must be set
            // before saving.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Foreign("Patient");
            this.References<Patient>(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();
            this.HasMany(x => x.PatientPrivateInsurers).KeyColumn("PRIVATE_INSURANCE_ELIGIBLE").Inverse().Cascade.SaveUpdate().LazyLoad()
                .AsBag();
            this.Table("PRIVATE_INSURANCE_ELIGIBLE");
        }

        #endregion
    }
}
