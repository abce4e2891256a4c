/*
 * Maps health record numbers per patient and facility, along with the record's status, disposition
 * and inactivation date. Rows are keyed by RowId, while IEN is mapped as a plain column.
 */
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Domain.Domain;

namespace Brinotec.Modules.PatientProfile.Mappings.Mappers
{
    public sealed class HealthRecordMap : ClassMap<HealthRecord>
    {
        public HealthRecordMap()
        {
            Id(x => x.Id).Column("RowId");
            Map(x => x.Ien).Column("IEN");
            Map(x => x.Number).Column("HEALTH_RECORD_NO_");
            Map(x => x.InactivationDate).Column("DATE_INACTIVATEDDELETED").CustomType<CacheDateType>();

            // Facility, Status and RecordDisposition load through separate selects; all four
            // references turn a missing target into null instead of failing the load.
            References(x => x.Facility).Column("HEALTH_RECORD_FAC").Fetch.Select().NotFound.Ignore();
            References(x => x.Patient).Column("PATIENT").NotFound.Ignore();
            References(x => x.Status).Column("RECORD_STATUS").Fetch.Select().NotFound.Ignore();
            References(x => x.RecordDisposition).Column("RECORD_DISPOSITION").Fetch.Select().NotFound.Ignore();

            Table("HEALTH_RECORD_NO__9000001C9000001_41");
        }
    }
}
