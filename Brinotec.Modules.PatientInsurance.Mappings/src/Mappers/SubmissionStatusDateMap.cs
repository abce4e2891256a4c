namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using Domain.Domain;
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Models;

    public class SubmissionStatusDateMap : ClassMap<SubmissionStatusDate>
    {
        public SubmissionStatusDateMap()
        {
            // Ids come from CompositeIncrementGenerator, keyed on ApplicationSubmittedDate with
            // IEN as the max column.
            Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(typeof(CompositeIncrementGenerator), m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "ApplicationSubmittedDate"));

            References(x => x.ApplicationSubmittedDate).Column("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101").NotFound.Ignore();
            Map(x => x.StatusDate).Column("STATUS_DATE").CustomType<CacheDateType>();
            // Status is read through a separate select and becomes null if its row is missing.
            References(x => x.Status).Column("STATUS").Fetch.Select().NotFound.Ignore();

            Table("STATUS_DATE_9000045_1101C9000045_110101");
        }
    }
}
