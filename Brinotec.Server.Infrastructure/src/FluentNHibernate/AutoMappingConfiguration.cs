using System;
using System.Collections.Generic;
using System.Linq;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Util;
using FluentNHibernate;
using FluentNHibernate.Automapping;
using FluentNHibernate.Automapping.Alterations;

namespace Brinotec.Infrastructure.FluentNHibernate
{
    /// <summary>
    /// Maps the read models of the Shared assemblies: Model&lt;T&gt; subclasses, reference or
    /// master data and the classes that a Mappings assembly overrides. Messages and the other
    /// classes in those assemblies are not entities, and model components are mapped inside their
    /// owners.
    /// </summary>
    public class AutoMappingConfiguration : DefaultAutomappingConfiguration
    {
        private static readonly Lazy<HashSet<Type>> OverriddenTypes = new Lazy<HashSet<Type>>(() => new HashSet<Type>(
            AssemblyLocator.GetBinFolderAssemblies()
                .Where(x => x.GetName().Name.StartsWith("Brinotec") && x.GetName().Name.EndsWith("Mappings"))
                .SelectMany(x => x.GetTypes())
                .SelectMany(x => x.GetInterfaces())
                .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IAutoMappingOverride<>))
                .Select(x => x.GetGenericArguments()[0])));

        public override bool ShouldMap(Type type)
        {
            return base.ShouldMap(type)
                && type.IsClass
                && !typeof(IMessage).IsAssignableFrom(type)
                && !typeof(IModelComponent).IsAssignableFrom(type)
                && (IsModel(type) || typeof(IReferenceData).IsAssignableFrom(type) || typeof(IMasterData).IsAssignableFrom(type)
                    || OverriddenTypes.Value.Contains(type));
        }

        /// <summary>
        /// Models name their id ID, reference data Id.
        /// </summary>
        public override bool IsId(Member member)
        {
            return member.Name == "ID" || member.Name == "Id";
        }

        public override bool IsComponent(Type type)
        {
            return typeof(IModelComponent).IsAssignableFrom(type);
        }

        private static bool IsModel(Type type)
        {
            for (var current = type.BaseType; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(Model<>))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
