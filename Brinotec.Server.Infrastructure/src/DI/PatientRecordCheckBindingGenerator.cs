/*
 * Binds every scanned class to IPatientRecordCheck, so the interface ends up with one binding per
 * check class. Resolving them as a collection yields every check, while a single Get would find
 * several bindings.
 */
using System;
using System.Collections.Generic;
using Ninject.Extensions.Conventions.BindingGenerators;
using Ninject.Syntax;
using Ninject.Activation;
using Ninject;

namespace Brinotec.Infrastructure.DI
{
    public class PatientRecordCheckBindingGenerator : IBindingGenerator
    {
        public void Process(Type type, Func<IContext, Object> scopeCallback, IKernel kernel)
        {
            kernel.Bind<IPatientRecordCheck>().To(type);
        }

        public IEnumerable<IBindingWhenInNamedWithOrOnSyntax<object>> CreateBindings(Type type, IBindingRoot bindingRoot)
        {
            yield return bindingRoot.Bind(typeof(IPatientRecordCheck)).To(type);
        }
    }
}
