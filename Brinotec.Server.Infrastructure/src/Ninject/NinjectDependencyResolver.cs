using System;
using System.Collections.Generic;
using System.Web.Http.Dependencies;
using Ninject;

namespace Brinotec.Infrastructure.Ninject
{
    /// <summary>
    /// Lets Web API build controllers and services from the kernel. Request lifetimes come from
    /// the kernel's request scope, so a dependency scope is the resolver itself.
    /// </summary>
    public class NinjectDependencyResolver : IDependencyResolver
    {
        private readonly IKernel kernel;

        public NinjectDependencyResolver(IKernel kernel)
        {
            this.kernel = kernel;
        }

        public IDependencyScope BeginScope()
        {
            return this;
        }

        public object GetService(Type serviceType)
        {
            return kernel.TryGet(serviceType);
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            return kernel.GetAll(serviceType);
        }

        public void Dispose()
        {
        }
    }
}
