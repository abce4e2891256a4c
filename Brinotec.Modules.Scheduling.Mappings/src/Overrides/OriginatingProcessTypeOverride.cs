/*
 * Maps OriginatingProcessType to the outpatient encounter originating process type code table
 * during automapping, so each row's CODE loads as Id and its MEANING loads as Name.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class OriginatingProcessTypeOverride : IAutoMappingOverride<OriginatingProcessType>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<OriginatingProcessType> mapping)
        {
            mapping.Table("OUTPATIENT_ENCOUNTER_SOC_ORIGINATING_PROCESS_TYPE");
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
