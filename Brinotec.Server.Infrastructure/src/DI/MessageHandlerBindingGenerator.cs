/*
 * Binds a message handler class to the closed IMessageHandler<T> it implements, found through the
 * generic name IMessageHandler`1. Process ignores the scope callback.
 */
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Syntax;
using Ninject;

namespace Brinotec.Infrastructure.DI
{
    public class MessageHandlerBindingGenerator : IBindingGenerator
    {
        public void Process(Type type, Func<IContext, object> scopeCallback, IKernel kernel)
        {
            // Expects exactly one closed IMessageHandler<T> on the class, because GetInterface
            // throws when it finds several.
            Type bind = type.GetInterface("IMessageHandler`1");
            kernel.Bind(bind).To(type);
        }

        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            yield return bindingRoot.Bind(type.GetInterface("IMessageHandler`1")).To(type);
        }
    }
}
