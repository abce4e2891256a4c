/*
 * Only renames the PwhType table. The identifier and all columns follow the automapper's
 * conventions.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Common.Models;

namespace Brinotec.Common.Mappings.Overrides
{
    public class PwhTypeOverride : IAutoMappingOverride<PwhType>
    {
        #region IAutoMappingOverride<PwhType> Members

        public void Override(AutoMapping<PwhType> mapping)
        {
            mapping.Table("health_summary_pwh_type");
        }

        #endregion
    }
}
