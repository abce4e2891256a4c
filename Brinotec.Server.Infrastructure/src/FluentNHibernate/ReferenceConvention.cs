/*
 * Sets an empty column name on many-to-one references declared in a model component. References
 * declared elsewhere are left as they are.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;
using System.Linq;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class ReferenceConvention : IReferenceConvention
    {
        public void Apply(IManyToOneInstance instance)
        {
            if (instance.Property.DeclaringType.GetInterfaces().Any(x => x == typeof(IModelComponent)))
            {
                instance.Column("");
            }
        }
    }
}
