/*
 * Sets the column and fetch mode of many-to-one references. The other four convention interfaces
 * have empty Apply methods, so collections, joins and joined subclasses keep their default
 * mapping.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;
using System;
using System.Linq;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class ForeignKeyConvention : IReferenceConvention, IHasManyToManyConvention, IJoinedSubclassConvention, IJoinConvention, ICollectionConvention
    {
        /// <summary>
        /// The key column is the underscored property name alone, with no id suffix added.
        /// </summary>
        protected string GetKeyName(global::FluentNHibernate.Member property, System.Type type)
        {
            return property.Name.CamelToUnderscore();
        }

        public void Apply(IManyToOneInstance instance)
        {
            // A reference declared outside a model component gets a named column and select
            // fetching. A reference inside a component keeps its column and gets select fetching
            // only when the referenced type is reference or master data.
            if (!instance.Property.DeclaringType.GetInterfaces().Any(x=>x == typeof(IModelComponent)))
            {
                string keyName = GetKeyName(instance.Property, instance.Class.GetUnderlyingSystemType());
                instance.Column(keyName);
                instance.Fetch.Select();
                return;
            }

            if (instance.Property.PropertyType.GetInterfaces().Any(x => x == typeof(IReferenceData) || x == typeof(IMasterData)))
            {
                instance.Fetch.Select();
            }
        }

        public void Apply(IManyToManyCollectionInstance instance)
        {
        }

        public void Apply(IJoinedSubclassInstance instance)
        {
        }

        public void Apply(IJoinInstance instance)
        {
        }

        public void Apply(ICollectionInstance instance)
        {
        }
    }
}
