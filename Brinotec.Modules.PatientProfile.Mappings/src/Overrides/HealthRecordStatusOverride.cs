/*
 * Maps the HealthRecordStatus lookup to a code and meaning table, so that Id comes from CODE and
 * Name from MEANING.
 */
namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    using Common.Models;
    using FluentNHibernate.Automapping;
    using FluentNHibernate.Automapping.Alterations;

    public class HealthRecordStatusOverride : IAutoMappingOverride<HealthRecordStatus>
    {
        public void Override(AutoMapping<HealthRecordStatus> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
            // The table name is used exactly as written; without this line the automapping
            // conventions would choose the table.
            mapping.Table("HEALTH_RECORD_NO__9000001C9000001_41_SOC_RECORD_STATUS");
        }
    }
}
