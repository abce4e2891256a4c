/*
 * Lets a component add its entity mappings to the Fluent NHibernate MappingConfiguration it is
 * given.
 */
using FluentNHibernate.Cfg;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public interface IMappingProvider
    {
        void Apply(MappingConfiguration mappingConfiguration);
    }
}
