// Stand-in for Telerik Reporting's ObjectDataSource: calls the report's data method (or reads a property) by
// reflection with its parameters evaluated against the report parameters, as Brinotec's reports bind it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Telerik.Reporting.Processing;

namespace Telerik.Reporting
{
    public class ObjectDataSourceParameter
    {
        public ObjectDataSourceParameter(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        /// <summary>A literal, or an expression starting with "=", such as "=Parameters.rpFacilityId.Value".</summary>
        public object Value { get; set; }
    }

    public class ObjectDataSource
    {
        public string Name { get; set; }

        /// <summary>A type whose member is called, or an object to read.</summary>
        public object DataSource { get; set; }

        /// <summary>The method or property that gives the data; empty means the DataSource itself.</summary>
        public string DataMember { get; set; }

        public List<ObjectDataSourceParameter> Parameters { get; } = new List<ObjectDataSourceParameter>();

        /// <summary>Gets the data: calls DataMember on DataSource, creating an instance for an instance member.</summary>
        internal object Select(ExpressionScope scope)
        {
            var type = DataSource as Type ?? DataSource?.GetType();
            var instance = DataSource is Type ? null : DataSource;
            if (type == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(DataMember))
            {
                return instance ?? Activator.CreateInstance(type);
            }

            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance |
                                       BindingFlags.FlattenHierarchy | BindingFlags.IgnoreCase;
            var method = type.GetMethods(flags)
                             .Where(m => string.Equals(m.Name, DataMember, StringComparison.OrdinalIgnoreCase) &&
                                         m.GetParameters().All(p => p.IsOptional || FindParameter(p.Name) != null))
                             .OrderByDescending(m => m.GetParameters().Length)
                             .FirstOrDefault();
            if (method != null)
            {
                var args = method.GetParameters()
                                 .Select(p => ArgumentValue(p, scope))
                                 .ToArray();
                return method.Invoke(method.IsStatic ? null : instance ?? Activator.CreateInstance(type), args);
            }
            var property = type.GetProperty(DataMember, flags);
            if (property != null)
            {
                var getter = property.GetGetMethod();
                return property.GetValue(getter.IsStatic ? null : instance ?? Activator.CreateInstance(type), null);
            }
            throw new MissingMemberException(type.FullName, DataMember);
        }

        private ObjectDataSourceParameter FindParameter(string name)
        {
            return Parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private object ArgumentValue(ParameterInfo parameter, ExpressionScope scope)
        {
            var source = FindParameter(parameter.Name);
            if (source == null)
            {
                return parameter.DefaultValue;
            }
            var value = Expression.Evaluate(source.Value, scope);
            if (source.Type != null)
            {
                value = ValueConverter.ChangeType(value, source.Type);
            }
            return ValueConverter.ChangeType(value, parameter.ParameterType);
        }
    }
}
