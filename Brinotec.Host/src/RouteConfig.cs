using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace Brinotec.Host
{
    public class RouteConfig
    {
        public static void RegisterRoutes( RouteCollection routes )
        {
            // Registered first so "web/SetupChecks" is taken before the generic help route below
            // could match it.
            routes.MapRoute
            (
                "SetupChecks",
                "web/SetupChecks",
                new { controller = "BrinotecSetup", action = "Index", id = "1" }
            );

            // The "web/" prefix keeps MVC help pages apart from the Web API routes below, which would
            // otherwise take one to three segment "web/..." paths first.
            routes.MapRoute(// Help Pages Route
                "HelpPage",
                "web/{controller}/{action}/{id}",
                new { controller = "Help", action = "Index", id = UrlParameter.Optional }
            );

            // Attribute routes are mapped before the convention routes so they take precedence.
            GlobalConfiguration.Configuration.MapHttpAttributeRoutes(); // Enable AttributeRouting
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.svc/{*pathInfo}");

            // Matches any two-segment path, so it shadows SearchApi and CodesetApi for paths of
            // that length; their three and four segment templates are what keep them reachable.
            routes.MapHttpRoute // Add Custom Route
            (
                name: "DefaultApi",
                routeTemplate: "{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            routes.MapHttpRoute // Search Api
            (
                name: "SearchApi",
                routeTemplate: "{controller}/{action}/{search}"
            );

            // The constraint limits this four-segment template to the CodeSet controller.
            routes.MapHttpRoute // Codeset Api
            (
                name: "CodesetApi",
                routeTemplate: "{controller}/{action}/{codeCategory}/{search}",
                defaults: null,
                constraints: new { controller = "CodeSet" }
            );
        }
    }
}
