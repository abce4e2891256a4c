/*
 * Maps Community as a read-only reference entity with a read-only second-level cache. DisplayName
 * is left out of the mapping, and the inactive date is nullable.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using Brinotec.Infrastructure.NHIbernateExtensions;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Mappings.Overrides
{
    public class CommunityOverride : IAutoMappingOverride<Community>
    {
        public void Override(AutoMapping<Community> mapping)
        {
            // The read-only cache strategy fits because the mapping on the next line stops
            // NHibernate from updating these rows.
            mapping.Cache.ReadOnly();
            mapping.ReadOnly();
            mapping.IgnoreProperty(x=>x.DisplayName);
            // Nullable lets rows without an inactive date load.
            mapping.Map(x => x.InactiveDate).Column("INACTIVE_DATE").CustomType<CacheDateType>().Nullable();
        }
    }
}
