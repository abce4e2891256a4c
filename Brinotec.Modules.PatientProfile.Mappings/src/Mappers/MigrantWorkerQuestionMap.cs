/*
 * Maps a patient's migrant-worker question row: the question date plus status and type lookups,
 * each loaded by a separate select and null when the referenced row is missing.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class MigrantWorkerQuestionMap : ClassMap<MigrantWorkerQuestion>
    {
        public MigrantWorkerQuestionMap()
        {
            // Ids come from the same custom generator as the other per-patient rows, with IEN and
            // the Patient property as its parameters.
            Id(x => x.Id).Column("RowId").GeneratedBy.Custom(
                typeof(CompositeIncrementGenerator),
                m => m.AddParam("maxColumn", "IEN").AddParam("keyProperty", "Patient")
            );
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            Map(x => x.MigrantWorkerQuestionDate).Column("MIGRANT_WORKER_QUESTION_DATE").CustomType(typeof(CacheDateType));
            References(x => x.MigrantWorkerStatus).Column("MIGRANT_WORKER_STATUS").Fetch.Select().NotFound.Ignore();
            References(x => x.MigrantWorkerType).Column("MIGRANT_WORKER_TYPE").Fetch.Select().NotFound.Ignore();

            Table("MIGRANT_WORKER_QUESTION_DATE_9000001C9000001_84");
        }
    }
}
