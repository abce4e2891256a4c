using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Brinotec.Host
{
    /// <summary>
    /// Mono's ASP.NET has no task-friendly synchronization context: HttpContext.Current stays with
    /// the thread that began the request, and Web API goes on with an action on another thread once
    /// the JSON formatter has read the body in a task of its own. The request's context is put back
    /// before the action runs, for the actions and for the kernel's request scope.
    /// </summary>
    public class RequestHttpContextAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting( HttpActionContext actionContext )
        {
            var httpContext = actionContext.Request.Properties["MS_HttpContext"] as HttpContextBase;
            if ( httpContext != null )
            {
                HttpContext.Current = httpContext.ApplicationInstance.Context;
            }
        }
    }
}
