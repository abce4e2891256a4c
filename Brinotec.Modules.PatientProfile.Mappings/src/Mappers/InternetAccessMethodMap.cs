/*
 * Maps one internet-access method row, the child side of the question-date collection; its
 * reference column is the key that the parent's inverse bag reads.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class InternetAccessMethodMap : ClassMap<InternetAccessMethod>
    {
        public InternetAccessMethodMap()
        {
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "InternectAccessQuestionDate")
            );
            // Fetch.Select loads the method lookup with its own query, and a value that matches no
            // row becomes null.
            References(x => x.AccessMethod).Column("INTERNET_ACCESS_METHOD").Fetch.Select().NotFound.Ignore();
            References(x => x.InternectAccessQuestionDate).Column("INTERNET_ACCESS_QUESTION_DATE_9000001C9000001_81").NotFound.Ignore();

            Table("INTERNET_ACCESS_METHOD_9000001_81C9000001_811");
        }
    }
}
