/*
 * Holds mapping providers and, through Configure, applies each of them in array order to the
 * mapping configuration it is given. The Mapping property starts out empty and is not passed to
 * the providers.
 */
using FluentNHibernate.Cfg;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class MappingConfigurer
    {
        readonly IMappingProvider[] provider;

        public MappingConfigurer(IMappingProvider[] provider)
        {
            Mapping = new MappingConfiguration(null);
            this.provider = provider;
        }

        public MappingConfiguration Mapping { get; private set; }

        public void Configure(MappingConfiguration m)
        {
            foreach (var p in provider)
            {
                p.Apply(m);
            }
        }
    }
}
