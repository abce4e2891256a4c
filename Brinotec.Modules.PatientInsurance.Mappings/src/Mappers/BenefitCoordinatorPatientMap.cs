/*
 * Maps the patient table to BenefitCoordinatorPatient, a second view of the same table used in
 * ApplicationPatientMap. Here it exposes the patient's benefit coordinator cases.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class BenefitCoordinatorPatientMap : ClassMap<BenefitCoordinatorPatient>
    {
        public BenefitCoordinatorPatientMap()
        {
            // Assigned means the IEN must already hold an existing patient key before save;
            // NHibernate generates none.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Assigned();
            this.HasMany(x => x.BenefitCoordinatorCases)
                .KeyColumn("PATIENT_NAME")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();
            this.Table("VA_PATIENT");
        }
    }
}
