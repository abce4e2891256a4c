/*
 * Maps HospitalLocationService to its service code table and reads CODE twice: once as the
 * identifier and once as the ordinary Code property.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class HospitalLocationServiceOverride : IAutoMappingOverride<HospitalLocationService>
    {
        public void Override(FluentNHibernate.Automapping.AutoMapping<HospitalLocationService> mapping)
        {
            mapping.Table("HOSPITAL_LOCATION_SOC_SERVICE");
            mapping.Id(x => x.Id).Column("CODE");
            // Code reads the same CODE column as Id, so after a load both properties hold the same
            // value.
            mapping.Map(x => x.Code).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");
        }
    }
}
