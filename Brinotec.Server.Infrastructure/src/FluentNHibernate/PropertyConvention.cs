/*
 * Names plain property columns and chooses custom types. Booleans, nullable or not, are stored
 * through the YesNo type, and DateTime values, nullable or not, through CacheDateType.
 */
using System.Linq;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Instances;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;
using Brinotec.Infrastructure.NHIbernateExtensions;
using System;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.MappingModel;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class PropertyConvention : IPropertyConvention
    {
        public void Apply(IPropertyInstance instance)
        {
            // Component properties are skipped here because ComponentConvention names their
            // columns with a prefix; formula properties have no column.
            if (!instance.Property.DeclaringType.GetInterfaces().Any(x=>x == typeof(IModelComponent)) && ((IPropertyInspector)instance).Formula == null)
            {
                instance.Column(instance.Name.CamelToUnderscore());
            }

            // The type checks below also apply to component and formula properties, because only
            // the column naming above skips them. The early return after YesNo keeps the two type
            // cases exclusive.
            TypeReference type = instance.Type;
            if (type == typeof(bool) || type == typeof(bool?))
            {
                instance.CustomType("YesNo");
                return;
            }

            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                instance.CustomType<CacheDateType>();
            }
        }
    }
}
