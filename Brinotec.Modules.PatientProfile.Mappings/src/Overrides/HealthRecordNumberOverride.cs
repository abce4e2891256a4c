/*
 * Adjusts the automapped HealthRecordNumber entity by setting its table, mapping the record number
 * and inactivation date columns, and tying three associations to foreign-key columns, while the Id
 * keeps automapping defaults.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.NHIbernateExtensions;

using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides {
    public class HealthRecordNumberOverride : IAutoMappingOverride<HealthRecordNumber>
    {
        public void Override(AutoMapping<HealthRecordNumber> mapping)
        {
			mapping.Map(x => x.RecordNumber).Column("HEALTH_RECORD_NO_");
			// This value passes through CacheDateType instead of NHibernate's default date
			// handling.
			mapping.Map(x => x.DateInactivatedDeleted).Column("DATE_INACTIVATEDDELETED").CustomType<CacheDateType>();
			// NotFound.Ignore loads a key with no matching row as a null Facility instead of
			// throwing, and the same holds for Status and RecordDisposition below.
			mapping.References(x => x.Facility).Column("HEALTH_RECORD_FAC").NotFound.Ignore();
			mapping.References(x => x.Status).Column("RECORD_STATUS").NotFound.Ignore();
			mapping.References(x => x.RecordDisposition).Column("RECORD_DISPOSITION").NotFound.Ignore();
			mapping.Table("HEALTH_RECORD_NO__9000001C9000001_41");

        }
    }
}
