// Stand-in for Web API OData's query action filter (Microsoft.AspNet.WebApi.OData is not served).
using System.Linq;
using System.Net.Http;
using System.Web.Http.Filters;
using System.Web.Http.OData.Query;

namespace System.Web.Http.OData
{
    /// <summary>
    /// After the action has run, applies the request's $filter, $orderby, $skip and $top, in that
    /// order, to the IQueryable it returned. The query stays deferred.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class EnableQueryAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            var content = actionExecutedContext.Response?.Content as ObjectContent;
            var query = content?.Value as IQueryable;
            if (query == null)
            {
                return;
            }

            content.Value = new ODataQueryOptions(actionExecutedContext.Request).ApplyTo(query);
        }
    }
}
