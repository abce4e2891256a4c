// Stand-in for Ninject.Web.Common's Bootstrapper (the package is not served): holds the application's one kernel.
using System;

namespace Ninject.Web.Common
{
    /// <summary>
    /// Creates the application's kernel once and shares it: every Bootstrapper instance sees the
    /// same <see cref="Kernel"/>.
    /// </summary>
    public class Bootstrapper
    {
        private static IKernel kernelInstance;

        public IKernel Kernel
        {
            get { return kernelInstance; }
        }

        public void Initialize(Func<IKernel> createKernelCallback)
        {
            if (kernelInstance != null)
            {
                throw new InvalidOperationException("The kernel has already been created.");
            }

            kernelInstance = createKernelCallback();
        }

        /// <summary>Disposes the kernel and the instances it still holds.</summary>
        public void ShutDown()
        {
            if (kernelInstance != null)
            {
                kernelInstance.Dispose();
                kernelInstance = null;
            }
        }
    }
}
