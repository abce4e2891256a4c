/*
 * Binds a class to itself and routes every call through LoggingInterceptor, so consumers resolve
 * the concrete class. Process ignores the scope callback, while CreateBindings yields the binding
 * for the caller to configure further.
 */
using System;
using System.Collections.Generic;
using Ninject;
using Ninject.Activation;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Syntax;
using Ninject.Extensions.Interception.Infrastructure.Language;
using Brinotec.Infrastructure.Ninject;

namespace Brinotec.Infrastructure.DI
{
    public class SelfBindingGeneratorWithConvention : IBindingGenerator
    {
        public void Process(Type type, Func<IContext, Object> scopeCallback, IKernel kernel)
        {
            kernel.Bind(type).ToSelf().Intercept().With<LoggingInterceptor>();
        }

        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            var binding = bindingRoot.Bind(type).ToSelf();
            binding.Intercept().With<LoggingInterceptor>();
            yield return binding;
        }
    }
}
