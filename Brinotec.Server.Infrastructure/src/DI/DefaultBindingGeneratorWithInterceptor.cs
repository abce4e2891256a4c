using Ninject.Activation;
using System;
using Ninject.Web.Common;
using Ninject.Extensions.Conventions;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Extensions.Conventions.Syntax;
using Ninject.Extensions.Interception;
using Ninject.Infrastructure.Language;
using Ninject.Parameters;
using Ninject.Selection.Heuristics;
using Ninject;
using Ninject.Syntax;
using Brinotec.Infrastructure.Ninject;
using Ninject.Extensions.Interception.Infrastructure.Language;
using System.Collections.Generic;

namespace Brinotec.Infrastructure.DI
{
    public class DefaultBindingGeneratorWithInterceptor : IBindingGenerator
    {
        public void Process(Type type, Func<IContext, Object> scopeCallback, IKernel kernel)
        {
            if (type.IsInterface || type.IsAbstract) { return; }

            // Matches by simple name only: a class Foo binds through an interface named IFoo, and
            // a class without such an interface gets no binding.
            var interfaceType = type.GetInterface("I" + type.Name);

            if (interfaceType == null) { return; }

            kernel.Bind(interfaceType).To(type).InScope(scopeCallback).Intercept().With<LoggingInterceptor>();
        }

        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            if (type.IsInterface || type.IsAbstract) { yield break; }

            var interfaceType = type.GetInterface("I" + type.Name);

            if (interfaceType == null) { yield break; }

            var binding = bindingRoot.Bind(interfaceType).To(type);
            // Interception is added before the binding is yielded, so the caller's further
            // configuration applies on top of it.
            binding.Intercept().With<LoggingInterceptor>();
            yield return binding;
        }
    }



}
