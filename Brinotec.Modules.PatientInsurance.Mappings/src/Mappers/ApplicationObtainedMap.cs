/*
 * Maps ApplicationObtained with dates and a case field as columns, four lookups and a parent as
 * many-to-one references, and its submission dates as a child collection saved along with it.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientInsurance.Domain.Domain;

namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    public class ApplicationObtainedMap : ClassMap<ApplicationObtained>
    {
        public ApplicationObtainedMap()
        {
            Id(x => x.Id).Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator),
                    m => m
                        .AddParam("maxColumn", "IEN")
                        .AddParam("keyProperty", "PatientApplications"));
            Map(x => x.DateApplicationObtained).Column("DATE_APPLICATION_OBTAINED").CustomType<CacheDateType>();
            Map(x => x.BenefitCoordinatorCase).Column("BENEFIT_COORDINATOR_CASE");
            References(x => x.PatientApplications).Column("PATIENT_APPLICATIONS").NotFound.Ignore();
            // Lookups load through a separate SELECT, and a dangling key yields a null reference
            // rather than an exception.
            References(x=>x.ApplicationType).Column("APPLICATION_TYPE").Fetch.Select().NotFound.Ignore();
            References(x=>x.OverallStatusOfApplication).Column("OVERALL_STATUS_OF_APPLICATION").Fetch.Select().NotFound.Ignore();
            References(x=>x.PersonReceivingApplication).Column("PERSON_RECEIVING_APPLICATION").Fetch.Select().NotFound.Ignore();
            // Children point back through a column named after this table. Inverse leaves that key
            // to the child side, SaveUpdate saves new or changed children with this entity, and
            // the bag loads on first access.
            HasMany(x=>x.SubmissionDates).KeyColumn("DATE_APPLICATION_OBTAINED_9000045C9000045_11")
                .Inverse().LazyLoad().Cascade.SaveUpdate().AsBag();
            Table("DATE_APPLICATION_OBTAINED_9000045C9000045_11");

        }
    }
}
