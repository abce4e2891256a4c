// Stand-in for Ninject.Web.Common's OnePerRequestHttpModule (the package is not served).
using System.Web;
using Ninject.Activation.Caching;

namespace Ninject.Web.Common
{
    /// <summary>
    /// At the end of each request, releases (and disposes) the instances the kernel holds for that
    /// request's scope, e.g. the request's unit of work.
    /// </summary>
    public class OnePerRequestHttpModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.EndRequest += (sender, e) => DeactivateInstancesForCurrentHttpRequest();
        }

        public void DeactivateInstancesForCurrentHttpRequest()
        {
            var kernel = new Bootstrapper().Kernel;
            var context = HttpContext.Current;
            if (kernel != null && context != null)
            {
                kernel.Components.Get<ICache>().Clear(context);
            }
        }

        public void Dispose()
        {
        }
    }
}
