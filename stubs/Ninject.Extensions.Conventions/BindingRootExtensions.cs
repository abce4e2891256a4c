// Stand-in for Ninject.Extensions.Conventions' kernel extension (the package is not served).
using System;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions
{
    public static class BindingRootExtensions
    {
        /// <summary>
        /// Describes a convention, e.g. <c>kernel.Bind(s => s.FromAssembliesMatching("*.Domain.dll")
        /// .SelectAllClasses().InheritedFrom&lt;IFoo&gt;().BindAllInterfaces())</c>, and creates its bindings.
        /// </summary>
        public static void Bind(this IBindingRoot bindingRoot, Action<IFromSyntax> configure)
        {
            var convention = new ConventionSyntax();
            configure(convention);
            convention.Apply(bindingRoot);
        }
    }
}
