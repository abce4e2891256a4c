/*
 * Maps one insurance category-priority entry for a patient. The entry holds its entry timestamp,
 * category, priority, effective date, coverage and eligibility dates, and policy details. It
 * points to the patient, insurer, plan and entering user, each loaded lazily by its own SELECT and
 * each read as null if the target row is missing.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class CategoryPrioritizingMap : ClassMap<CategoryPrioritizing>
    {
        public CategoryPrioritizingMap()
        {
            this.Id(x => x.Id).Column("IEN").GeneratedBy.Identity();
            // The entry time uses CacheDateTimeType so its time of day is kept, while the other
            // dates use the date-only CacheDateType; Not.Nullable makes a null value fail on save.
            this.Map(x => x.DateOfEntry).Not.Nullable().Column("DATETIME_OF_ENTRY").CustomType<CacheDateTimeType>();
            // Category and Priority use NHibernate's default conversion, with no NullStringType
            // handling.
            this.Map(x => x.Category).Column("CATEGORY");
            this.Map(x => x.Priority).Column("PRIORITY");
            // The effective date is also Not.Nullable, so an entry without one cannot be saved.
            this.Map(x => x.EffectiveDateOfPriority).Not.Nullable().Column("EFFECTIVE_DATE_OF_PRIORITY").CustomType<CacheDateType>();
            this.Map(x => x.CoverageType).Column("COVERAGE_TYPE").CustomType<NullStringType>();
            this.Map(x => x.EligBeginDate).Column("ELIG_BEGIN_DATE").CustomType<CacheDateType>();
            this.Map(x => x.EligEndDate).Column("ELIG_END_DATE").CustomType<CacheDateType>();
            this.Map(x => x.PolicyNumber).Column("POLICY_NUMBER").CustomType<NullStringType>();
            this.Map(x => x.PolicyHolder).Column("POLICY_HOLDER").CustomType<NullStringType>();
            this.Map(x => x.RecordPtr).Column("RECORD_PTR").CustomType<NullStringType>();
            this.References(x => x.Patient).Column("PATIENT").Fetch.Select()
                .NotFound.Ignore();
            this.References(x => x.Insurer).Column("INSURER").Fetch.Select()
                .NotFound.Ignore();
            this.References(x => x.Plan).Column("PLAN_POINTER").Fetch.Select()
                .NotFound.Ignore();
            // EnteredBy is stored in the USER_14 column.
            this.References(x => x.EnteredBy).Column("USER_14").Fetch.Select()
                .NotFound.Ignore();     
            this.Table("CATEGORY_PRIORITIZING");
        }
    }
}
