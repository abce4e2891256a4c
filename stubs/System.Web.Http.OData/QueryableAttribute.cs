// Stand-in for Web API OData's QueryableAttribute (Microsoft.AspNet.WebApi.OData is not served).
using System.Web.Http.OData;

namespace System.Web.Http
{
    /// <summary>Applies the request's $filter, $orderby, $skip and $top to the IQueryable the action returns.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class QueryableAttribute : EnableQueryAttribute
    {
    }
}
