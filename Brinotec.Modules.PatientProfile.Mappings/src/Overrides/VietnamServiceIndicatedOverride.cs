/*
 * Points the automapped VietnamServiceIndicated at its table, taking CODE as the identifier and
 * MEANING as the name; the rest follows automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class VietnamServiceIndicatedOverride : IAutoMappingOverride<VietnamServiceIndicated>
    {
        public void Override(AutoMapping<VietnamServiceIndicated> mapping)
        {
            mapping.Id(x => x.Id).Column("CODE");
            mapping.Map(x => x.Name).Column("MEANING");

            mapping.Table("Va_Patient_soc_vietnam_service_indicated");

        }
    }
}
