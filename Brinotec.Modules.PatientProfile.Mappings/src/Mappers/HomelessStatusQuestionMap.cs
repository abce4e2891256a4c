/*
 * Maps dated homeless status answers for a patient, each holding the question date, a status and a
 * homeless type, with RowId produced by a custom generator.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class HomelessStatusQuestionMap : ClassMap<HomelessStatusQuestion>
    {
        public HomelessStatusQuestionMap()
        {
            // IEN is the generator's maxColumn and Patient its keyProperty, the same setup the
            // alias and previous address maps use.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom<CompositeIncrementGenerator>(m =>
            {
                m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient");
            });

            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            Map(x => x.HomelessStatusQuestionDate).Column("HOMELESS_STATUS_QUESTION_DATE").CustomType<CacheDateType>();
            References(x => x.HomelessStatus).Column("HOMELESS_STATUS").Fetch.Select().NotFound.Ignore();
            References(x => x.HomelessType).Column("HOMELESS_TYPE").Fetch.Select().NotFound.Ignore();

            Table("HOMELESS_STATUS_QUESTION_DATE_9000001C9000001_85");
        }
    }
}
