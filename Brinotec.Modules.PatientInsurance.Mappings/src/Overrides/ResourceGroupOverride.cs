/*
 * Maps ResourceSequenceGroup onto a view with a read-only second-level cache, tolerant category
 * and patient references, and a lazily loaded Sequence collection from a second view.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;
using FluentNHibernate.Mapping;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Models;

namespace Brinotec.Modules.PatientInsurance.Mappings.Overrides
{
    public class ResourceGroupOverride : IAutoMappingOverride<ResourceSequenceGroup>
    {
        public void Override(AutoMapping<ResourceSequenceGroup> mapping)
        {
            // NHibernate rejects updates to entities cached with this read-only strategy.
            mapping.Cache.ReadOnly();
            mapping.Table("AG_SEQUENCE_GROUP_VIEW");
            mapping.References(x => x.Category).NotFound.Ignore();
            mapping.References(x => x.Patient).NotFound.Ignore();
            mapping.HasMany(x => x.Sequence).Table("AG_SEQUENCE_VIEW").KeyColumn("PRIORITY_KEY")
                .Access.CamelCaseField()
                .LazyLoad()
                .AsBag();
        }
    }
}
