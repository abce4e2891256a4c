/*
 * Maps AdmissionSource onto ADMISSION_SOURCE with explicit column names, replacing the
 * automapper's property-name defaults for the id, the name and the code.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class AdmissionSourceOverride : IAutoMappingOverride<AdmissionSource>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<AdmissionSource> mapper)
        {
            mapper.Table("ADMISSION_SOURCE");
            mapper.Id(x => x.Id).Column("RowId");
            mapper.Map(x => x.Name).Column("NAME");
            mapper.Map(x => x.Code).Column("UB92_CODE");
        }
    }
}
