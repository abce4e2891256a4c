/*
 * Maps the patient table to ApplicationPatient, whose key is set by the caller rather than
 * generated, and exposes that patient's application records as a lazily loaded collection.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class ApplicationPatientMap : ClassMap<ApplicationPatient>
    {
        public ApplicationPatientMap()
        {
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Assigned();
            // Children own the PATIENT_NAME link (Inverse), and saving a patient also saves or
            // updates its applications, but deleting one never cascades.
            this.HasMany(x => x.PatientApplications)
                .KeyColumn("PATIENT_NAME")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();
            this.Table("VA_PATIENT");
        }
    }
}
