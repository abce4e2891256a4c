/*
 * Keeps the automapped Device mapping except for the table name, which is set to DEVICE. Every
 * property still follows the automapping conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Conventions;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Common.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class DeviceOverride : IAutoMappingOverride<Device>
    {
        public void Override(AutoMapping<Device> mapping)
        {
            mapping.Table("DEVICE");
        }
    }
}
