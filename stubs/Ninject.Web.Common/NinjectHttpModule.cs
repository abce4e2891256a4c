// Stand-in for Ninject.Web.Common's NinjectHttpModule (the package is not served).
using System.Web;

namespace Ninject.Web.Common
{
    /// <summary>Injects the kernel's property and method bindings into each HttpApplication instance.</summary>
    public class NinjectHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            new Bootstrapper().Kernel?.Inject(application);
        }

        public void Dispose()
        {
        }
    }
}
