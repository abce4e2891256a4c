/*
 * Binds a handler class to the closed IEventHandler<T> it implements, found through the generic
 * name IEventHandler`1. Process does not apply the scope callback.
 */
using System;
using System.Collections.Generic;
using Ninject;
using Ninject.Activation;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Syntax;

namespace Brinotec.Infrastructure.DI
{
    public class EventHandlerBindingGenerator : IBindingGenerator
    {
        public void Process(Type type, Func<IContext, Object> scopeCallback, IKernel kernel)
        {
            // GetInterface throws an ambiguous-match error when a class implements two closed
            // IEventHandler<T> versions, so each handler class is expected to implement exactly
            // one.
            var bind = type.GetInterface("IEventHandler`1");
            kernel.Bind(bind).To(type);
        }

        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            yield return bindingRoot.Bind(type.GetInterface("IEventHandler`1")).To(type);
        }
    }
}
