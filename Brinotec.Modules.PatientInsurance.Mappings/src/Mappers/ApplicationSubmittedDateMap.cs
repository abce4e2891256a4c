/*
 * Maps one submission-date row of an application. Each row gets a RowId from
 * CompositeIncrementGenerator, keyed on its ApplicationObtained parent. It points to lookup rows
 * for how it was sent and who sent it, and owns a lazy collection of status dates. Dates pass
 * through CacheDateType and the reason text through NullStringType.
 */
namespace Brinotec.Modules.PatientInsurance.Mappings.Mappers
{
    using FluentNHibernate.Mapping;
    using Infrastructure.NHIbernateExtensions;
    using Brinotec.Modules.PatientInsurance.Domain.Domain;
    using Brinotec.Modules.PatientInsurance.Models;

    public class ApplicationSubmittedDateMap : ClassMap<ApplicationSubmittedDate>
    {
        public ApplicationSubmittedDateMap()
        {
            // The generator receives IEN as maxColumn and the ApplicationObtained property name as
            // keyProperty, so the parent reference must be set before the row is saved.
            this.Id(x => x.Id)
                .Column("RowId")
                .GeneratedBy.Custom(
                    typeof(CompositeIncrementGenerator),
                    m =>
                    {
                        m.AddParam("maxColumn", "IEN");
                        m.AddParam("keyProperty", "ApplicationObtained");
                    });

            // NotFound.Ignore turns a key that matches no parent row into a null reference instead
            // of a load error.
            this.References(x => x.ApplicationObtained)
                .Column("DATE_APPLICATION_OBTAINED_9000045C9000045_11")
                .NotFound.Ignore();

            this.Map(x => x.DateApplicationSubmitted).Column("DATE_APPLICATION_SUBMITTED").CustomType<CacheDateType>();

            // Fetch.Select loads the referenced row with its own SELECT rather than a join.
            this.References(x => x.ApplicationSubmittedVia)
                .Column("APPLICATION_SUBMITTED_VIA")
                .Fetch.Select()
                .NotFound.Ignore();

            this.Map(x => x.ReasonForSubmission).Column("REASON_FOR_SUBMISSION").CustomType<NullStringType>();

            this.References(x => x.SubmittedBy)
                .Column("SUBMITTED_BY")
                .Fetch.Select()
                .NotFound.Ignore();

            // The child key column has the same name as this table, and the children own it
            // because the collection is inverse.
            this.HasMany(x => x.StatusDate)
                .KeyColumn("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101")
                .Inverse()
                .Cascade.SaveUpdate()
                .LazyLoad()
                .AsBag();

            this.Table("DATE_APPLICATION_SUBMITTED_9000045_11C9000045_1101");
        }
    }
}
