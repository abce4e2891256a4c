// Stand-in for Ninject.Extensions.Conventions (the package is not served): collects one convention and applies it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions
{
    /// <summary>
    /// One convention as the fluent calls describe it: the assemblies, the type filters, the
    /// generator and the Configure action. <see cref="Apply"/> creates the bindings.
    /// </summary>
    internal class ConventionSyntax : IFromSyntax, ISelectSyntax, IFilterBindSyntax, IConfigureSyntax
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        private readonly List<Func<Type, bool>> filters = new List<Func<Type, bool>>();
        private IBindingGenerator generator;
        private Action<IBindingWhenInNamedWithOrOnSyntax<object>> configure;

        public ISelectSyntax FromAssembliesMatching(string pattern)
        {
            foreach (var directory in GetBaseDirectories().Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(directory, pattern))
                {
                    var assembly = Assembly.Load(AssemblyName.GetAssemblyName(file));
                    if (!assemblies.Contains(assembly))
                    {
                        assemblies.Add(assembly);
                    }
                }
            }

            return this;
        }

        public IFilterBindSyntax SelectAllClasses()
        {
            filters.Add(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition);
            return this;
        }

        public IFilterBindSyntax InheritedFrom<T>()
        {
            filters.Add(t => t != typeof(T) && typeof(T).IsAssignableFrom(t));
            return this;
        }

        public IConfigureSyntax BindWith<TGenerator>() where TGenerator : IBindingGenerator, new()
        {
            generator = new TGenerator();
            return this;
        }

        public IConfigureSyntax BindAllInterfaces()
        {
            generator = new AllInterfacesBindingGenerator();
            return this;
        }

        public IConfigureSyntax BindDefaultInterface()
        {
            generator = new DefaultInterfaceBindingGenerator();
            return this;
        }

        public void Configure(Action<IBindingWhenInNamedWithOrOnSyntax<object>> configure)
        {
            this.configure = configure;
        }

        /// <summary>Binds every selected type through the generator and configures each binding.</summary>
        public void Apply(IBindingRoot bindingRoot)
        {
            if (generator == null)
            {
                return;
            }

            var types = assemblies.SelectMany(a => a.GetExportedTypes()).Where(t => filters.All(f => f(t)));
            foreach (var type in types)
            {
                foreach (var binding in generator.CreateBindings(type, bindingRoot).ToList())
                {
                    configure?.Invoke(binding);
                }
            }
        }

        /// <summary>
        /// The folders assemblies are loaded from: the private bin path under ASP.NET
        /// (RelativeSearchPath, "bin"), else the application's base directory.
        /// </summary>
        private static IEnumerable<string> GetBaseDirectories()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var searchPath = AppDomain.CurrentDomain.RelativeSearchPath;
            if (string.IsNullOrEmpty(searchPath))
            {
                return new[] { baseDirectory };
            }

            return searchPath.Split(new[] { Path.PathSeparator, ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(path => Path.Combine(baseDirectory, path));
        }
    }
}
