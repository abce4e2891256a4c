// Stand-in for Ninject.Web.Common's InRequestScope (the package is not served).
using System.Web;
using Ninject.Syntax;

namespace Ninject.Web.Common
{
    public static class RequestScopeExtensionMethod
    {
        /// <summary>
        /// One instance per HTTP request: the scope is the request's HttpContext. Outside a request
        /// (no HttpContext) each resolution gets a new instance.
        /// </summary>
        public static IBindingNamedWithOrOnSyntax<T> InRequestScope<T>(this IBindingInSyntax<T> syntax)
        {
            return syntax.InScope(ctx => HttpContext.Current);
        }
    }
}
