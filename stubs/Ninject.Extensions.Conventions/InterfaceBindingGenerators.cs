// Stand-in for the interface binding generators of Ninject.Extensions.Conventions (the package is not served).
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Syntax;

namespace Ninject.Extensions.Conventions.BindingGenerators
{
    /// <summary>Binds every interface of the type, as one binding, to the type.</summary>
    internal class AllInterfacesBindingGenerator : IBindingGenerator
    {
        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            var interfaces = type.GetInterfaces();
            if (interfaces.Length == 0)
            {
                yield break;
            }

            yield return bindingRoot.Bind(interfaces).To(type);
        }
    }

    /// <summary>Binds the interface named after the type (Foo to IFoo), if the type has one.</summary>
    internal class DefaultInterfaceBindingGenerator : IBindingGenerator
    {
        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            var defaultInterface = type.GetInterfaces().FirstOrDefault(i => i.Name == "I" + type.Name);
            if (defaultInterface == null)
            {
                yield break;
            }

            yield return bindingRoot.Bind(defaultInterface).To(type);
        }
    }
}
