/*
 * Maps the read-only RailroadPrefix lookup, taking its Name from the CODE column.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings
{
    public class RailroadPrefixOverride : IAutoMappingOverride<RailroadPrefix>
    {
        public void Override(AutoMapping<RailroadPrefix> mapping) {
            mapping.ReadOnly();
            // Id and the table name are left to the automapping conventions.
            mapping.Map(x => x.Name).Column("CODE");
        }
    }
}
