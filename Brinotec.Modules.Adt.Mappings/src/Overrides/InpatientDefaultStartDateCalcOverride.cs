/*
 * Maps the InpatientDefaultStartDateCalc lookup onto its parameter table, reading CODE as both the
 * identifier and the Code property and MEANING as Name.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class InpatientDefaultStartDateCalcOverride : IAutoMappingOverride<InpatientDefaultStartDateCalc>
    {
        public void Override(AutoMapping<InpatientDefaultStartDateCalc> mapper)
        {
            mapper.Table("INPATIENT_WARD_PARAMETERS_SOC_DEFAULT_START_DATE_CALCULATION");

            mapper.Id(x => x.Id).Column("CODE");

            mapper
            .Map(x => x.Code)
            .Column("CODE");

            mapper
            .Map(x => x.Name)
            .Column("MEANING");
        }
    }
}
