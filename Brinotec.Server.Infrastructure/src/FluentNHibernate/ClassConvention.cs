using System.Linq;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    /// <summary>
    /// Maps every entity eagerly to a table named from its class name, and sets caching and
    /// mutability from marker interfaces.
    /// </summary>
    public class ClassConvention : IClassConvention
    {
        public void Apply(IClassInstance instance)
        {
            instance.Table(instance.EntityType.Name.CamelToUnderscore());
            instance.Not.LazyLoad();

            // Caching and mutability concern the auto-mapped models of the Shared assemblies; the
            // class maps of the Mappings assemblies keep their own settings.
            if (!instance.EntityType.Assembly.GetName().Name.EndsWith("Shared"))
            {
                return;
            }
            
            // Reference data gets a read-only second-level cache but, lacking IMasterData, also
            // falls through to the read-only class mapping below.
            if (instance.EntityType.GetInterfaces().Any(x=>x == typeof(IReferenceData)))
            {
                instance.Cache.ReadOnly();
            }

            // Master data is the only kind left writable, so it returns before the class is marked
            // read-only.
            if (instance.EntityType.GetInterfaces().Any(x => x == typeof(IMasterData)))
            {
                instance.Cache.ReadWrite();
                return;
            }

            // Every entity that is not IMasterData, reference data included, is mapped read-only.
            instance.ReadOnly();

        }

    }
}
