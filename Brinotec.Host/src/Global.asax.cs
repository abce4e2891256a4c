using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Brinotec.Infrastructure.Channels;

namespace Brinotec.Host
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Extension mappings are set first, then areas, filters and routes; the Web API
        /// configuration is finalised last so every registration is in place before it is locked.
        /// </summary>
        protected void Application_Start()
        {
            SetMappings( this );
            AreaRegistration.RegisterAllAreas();
            FilterConfig.RegisterGlobalFilters( GlobalFilters.Filters );
            RouteConfig.RegisterRoutes( RouteTable.Routes );
            GlobalConfiguration.Configuration.Filters.Add( new RequestHttpContextAttribute() );
            // Mono's machine key section reads its keys on first use, unguarded: the first sign-ins arriving at once
            // could break it (NullReferenceException in HMAC), so one ticket is sealed here before any request.
            System.Web.Security.FormsAuthentication.Encrypt( new System.Web.Security.FormsAuthenticationTicket( "start", false, 1 ) );

            GlobalConfiguration.Configuration.EnsureInitialized();
        }

        /// <summary>
        /// Web API ends a request on another thread than the one that began it, where Mono's ASP.NET
        /// has no HttpContext.Current: it is put back for the modules that end the request (the
        /// kernel's request scope is released at EndRequest).
        /// </summary>
        protected void Application_PostRequestHandlerExecute()
        {
            HttpContext.Current = Context;
        }


        /// <summary>
        /// Maps URI extensions to media types, so that a request ending in ".json" is answered as
        /// "text/json" whatever the Accept header says.
        /// </summary>
        private static void SetMappings( System.Web.HttpApplication application )
        {
            var uriMappings = new System.Collections.Generic.List<UriExtensionMapping>();
            uriMappings.AddMapping( "xml", "application/xml" );
            uriMappings.AddMapping( "json", "text/json" );
            uriMappings.AddMapping( "bson", "application/bson" );
            uriMappings.AddMapping( "binary", "application/binary" );
            uriMappings.AddMapping( "png", "image/png" );

            application.SetUriExtensionMappings( uriMappings );
        }
    }
}
