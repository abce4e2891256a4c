/*
 * Maps one assignment of a benefit coordinator case to a staff member. The row's RowId comes from
 * CompositeIncrementGenerator, keyed on the parent case. The map holds the case number, reason,
 * assigned and completed dates, and user initials. It also holds five references (assigned by,
 * assigned to, case type, completed by, status), each loaded by a separate SELECT and each read as
 * null when the target row is missing.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;

    public class AssignedToBenefitCoordMap : ClassMap<AssignedToBenefitCoord>
    {
        public AssignedToBenefitCoordMap()
        {
            // The BenefitCoordinatorCases reference is the generator's keyProperty, so it has to
            // be set before saving to get a RowId.
            this.Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(
                    typeof(CompositeIncrementGenerator),
                    m =>
                        {
                            m.AddParam("maxColumn", "IEN");
                            m.AddParam("keyProperty", "BenefitCoordinatorCases");
                        });

            // The column is also the KeyColumn of BenefitCoordinatorCasesMap's inverse collection,
            // so this reference alone decides which case a row belongs to.
            this.References(x => x.BenefitCoordinatorCases).Column("BENEFIT_COORDINATOR_CASES").NotFound.Ignore();
            this.Map(x => x.CaseNumber).Column("CASE_NUMBER").CustomType<NullStringType>();
            this.Map(x => x.CaseReason).Column("CASE_REASON").CustomType<NullStringType>();
            // CaseWorker has no custom type, unlike the neighbouring string columns, so
            // NHibernate's default conversion applies and empty values are not handled by
            // NullStringType.
            this.Map(x => x.CaseWorker).Column("CASE_WORKER");
            this.Map(x => x.DateAssigned).Column("DATE_ASSIGNED").CustomType<CacheDateType>();
            this.Map(x => x.DateCompleted).Column("DATE_COMPLETED").CustomType<CacheDateType>();
            this.Map(x => x.UserInitial).Column("USER_INITIAL").CustomType<NullStringType>();

            this.References(x => x.AssignedBy)
                .Column("ASSIGNED_BY")
                .Fetch.Select()
                .NotFound.Ignore();
            this.References(x => x.AssignedTo)
                .Column("ASSIGNED_TO")
                .Fetch.Select()
                .NotFound.Ignore();

            this.References(x => x.CaseType)
                .Column("CASE_TYPE")
                .Fetch.Select()
                .NotFound.Ignore();
            this.References(x => x.CompletedBy)
                .Column("COMPLETED_BY")
                .Fetch.Select()
                .NotFound.Ignore();
            this.References(x => x.Status)
                .Column("STATUS")
                .Fetch.Select()
                .NotFound.Ignore();

            this.Table("ASSIGNED_TO_BENEFIT_COORD_9000044C9000044_11");
        }
    }
}
