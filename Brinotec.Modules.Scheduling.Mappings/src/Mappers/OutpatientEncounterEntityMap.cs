/*
 * Maps outpatient encounter rows to OutpatientEncounterEntity and links each one to a patient and
 * a status. The checkout-completion and last-edited times are converted through CacheDateTimeType.
 */
using FluentNHibernate.Mapping;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.Scheduling.Domain.Domain;

namespace Brinotec.Modules.Scheduling.Mappings.Mappers
{
    public class OutpatientEncounterEntityMap : ClassMap<OutpatientEncounterEntity>
    {
        public OutpatientEncounterEntityMap()
        {
            Table("OUTPATIENT_ENCOUNTER");
            Id(x => x.Id).Column("RowId").GeneratedBy.Identity();
            References(x => x.Patient).Column("PATIENT");
            // Fetch.Select loads the status with its own SELECT instead of joining it into the
            // encounter query.
            References(x => x.Status).Column("STATUS").Fetch.Select();
            Map(x => x.CheckOutProcessCompletion).Column("CHECK_OUT_PROCESS_COMPLETION").CustomType(typeof(CacheDateTimeType));
            Map(x => x.DatetimeLastEdited).Column("DATETIME_LAST_EDITED").CustomType(typeof(CacheDateTimeType));
        }
    }
}
