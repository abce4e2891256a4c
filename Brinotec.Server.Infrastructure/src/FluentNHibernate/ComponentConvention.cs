/*
 * Gives every property inside a mapped component a column name built from three parts: the
 * underscored component name, an underscore, and the underscored property name. This keeps the
 * columns of two components of the same type in one table apart.
 */
using System.ComponentModel.DataAnnotations;
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;
using FluentNHibernate.MappingModel;
using Brinotec.Infrastructure.Util;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    public class ComponentConvention : IComponentConvention
    {
        public void Apply(IComponentInstance instance)
        {
            string componentName = instance.Name.CamelToUnderscore() + "_";
            foreach (var row in instance.Properties)
            {
                row.Column(componentName + row.Name.CamelToUnderscore());
            }
        }
    }
}
