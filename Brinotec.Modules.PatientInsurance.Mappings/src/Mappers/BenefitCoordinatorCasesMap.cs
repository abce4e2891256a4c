/*
 * Maps a benefit coordinator case. The database generates its key, it points to its patient, and
 * it owns a lazy collection of coordinator assignments that are saved along with it.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class BenefitCoordinatorCasesMap : ClassMap<BenefitCoordinatorCases>
    {
        public BenefitCoordinatorCasesMap()
        {
            // Identity keys come from the database, so NHibernate must run the INSERT at save time
            // to learn the IEN.
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // Missing patient rows load as null; the same PATIENT_NAME column backs
            // BenefitCoordinatorPatientMap's case collection.
            this.References(x => x.Patient).Column("PATIENT_NAME").NotFound.Ignore();

            this.HasMany(x => x.AssignedToBenefitCoords)
                .KeyColumn("BENEFIT_COORDINATOR_CASES")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();
            this.Table("BENEFIT_COORDINATOR_CASES");
        }
    }
}
