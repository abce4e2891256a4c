// Stand-in for the fluent syntax of Ninject.Extensions.Conventions (the package is not served).
using System;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions.Syntax
{
    /// <summary>Chooses the assemblies to scan.</summary>
    public interface IFromSyntax
    {
        /// <summary>Assemblies whose file in the application's bin folder matches the pattern, e.g. "*.Domain.dll".</summary>
        ISelectSyntax FromAssembliesMatching(string pattern);
    }

    /// <summary>Chooses the kind of types to take from the assemblies.</summary>
    public interface ISelectSyntax
    {
        /// <summary>The public, non-abstract, non-generic classes.</summary>
        IFilterBindSyntax SelectAllClasses();
    }

    /// <summary>Narrows the selected types and chooses how they are bound.</summary>
    public interface IFilterBindSyntax
    {
        IFilterBindSyntax InheritedFrom<T>();

        IConfigureSyntax BindWith<TGenerator>() where TGenerator : IBindingGenerator, new();

        IConfigureSyntax BindAllInterfaces();

        IConfigureSyntax BindDefaultInterface();
    }

    /// <summary>Configures every binding the convention creates (scope and the like).</summary>
    public interface IConfigureSyntax
    {
        void Configure(Action<IBindingWhenInNamedWithOrOnSyntax<object>> configure);
    }
}
