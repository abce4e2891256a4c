using System;
using System.Web;

namespace Brinotec.Host
{
    // Handle redirects for unauthorized access when doing API POST and PUT calls.
    // ASP.Net will generate redirects normally, but for the Host routes we don't want these so change response to unauthorized.
    // http://stackoverflow.com/questions/13480281/stop-asp-net-sending-302-for-401-when-calling-api
    internal class AuthRedirectHandler : IHttpModule
    {
        #region IHttpModule Members

        public void Dispose()
        {
        }


        public void Init( HttpApplication context )
        {
            context.EndRequest += ContextEndRequest;
        }

        #endregion


        /// <summary>
        /// Runs at the end of each request so any 302 produced during the pipeline is caught.
        /// </summary>
        private void ContextEndRequest( object sender, EventArgs e )
        {
            var application = (HttpApplication) sender;

            // Only applies when the application sits in a virtual directory; at the site root
            // redirects pass through unchanged.
            if ( application.Response.StatusCode == 302 && application.Request.ApplicationPath != "/" )
            {
                // Headers and body are cleared so no Location header or redirect page accompanies
                // the 401.
                application.Response.ClearHeaders();
                application.Response.ClearContent();
                application.Response.StatusCode = 401;
            }
        }
    }
}
