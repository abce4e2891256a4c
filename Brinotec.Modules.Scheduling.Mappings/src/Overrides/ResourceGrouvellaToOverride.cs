/*
 * Only renames the table for ResourceGrouvellaTo to BSDX_RESOURCE; its key and other columns keep
 * whatever the automapping conventions produce.
 */
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.Mappings.Overrides
{
    public class ResourceGrouvellaToOverride : IAutoMappingOverride<ResourceGrouvellaTo>
    {

        public void Override(FluentNHibernate.Automapping.AutoMapping<ResourceGrouvellaTo> mapping)
        {
            mapping.Table("BSDX_RESOURCE");
        }
    }
}
