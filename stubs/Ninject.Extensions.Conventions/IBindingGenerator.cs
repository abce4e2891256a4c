// Stand-in for Ninject.Extensions.Conventions' IBindingGenerator (the package is not served).
using System;
using System.Collections.Generic;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions.BindingGenerators
{
    /// <summary>
    /// Creates the bindings for one type found by a convention; the convention then applies its
    /// Configure action to each binding returned.
    /// </summary>
    public interface IBindingGenerator
    {
        IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot);
    }
}
