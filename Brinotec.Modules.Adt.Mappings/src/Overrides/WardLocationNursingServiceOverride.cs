/*
 * Maps WardLocationNursingService onto the WARD_LOCATION_SOC_NSERV lookup table of codes and their
 * meanings.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Mappings.Overrides
{
    public class WardLocationNursingServiceOverride : IAutoMappingOverride<WardLocationNursingService>
    {
        public void Override(AutoMapping<WardLocationNursingService> mapper)
        {
            mapper.Table("WARD_LOCATION_SOC_NSERV");
            // CODE serves both as the identifier and as the Code property, so each code is the
            // row's key.
            mapper.Id(x => x.Id).Column("CODE");
            mapper.Map(x => x.Code).Column("CODE");
            mapper.Map(x => x.Name).Column("MEANING");
        }
    }
}
