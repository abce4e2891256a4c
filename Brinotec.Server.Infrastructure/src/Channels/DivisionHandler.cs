/*
 * Takes the "div" query value off each request URI before routing and, for authenticated users,
 * fills the request's RequestContext with that division as its facility together with server, user
 * and roles. Requests to a path containing "ClaimForm" take user data from the forms
 * authentication ticket alone. All others take Server-ID, User-ID, Roles and an optional
 * Session-ID from headers, and are accepted only when user and roles agree with the ticket. When
 * that check fails or no div is sent, the context is left as it was and the request still goes on.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brinotec.Infrastructure.Core;
using Ninject;

namespace Brinotec.Infrastructure.Channels
{
    /// <summary>
    /// HTTP message channel for the division
    /// </summary>
    /// <remarks>
    /// This basic message channel formats divisions sent in the Uri into the request context for proper object
    /// initialization to ensure that the connection is using the correct database
    /// </remarks>
    public class DivisionHandler : DelegatingHandler
    {
        public DivisionHandler(IKernel kernel)
        {
            this.kernel = kernel;
        }
        
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {            
            var query = request.RequestUri.ParseQueryString();
            if (query != null && query.Count > 0)
            {
                if (!string.IsNullOrEmpty(query[DivisionHandler.Key]))
                {
                    var key = query[Key];
                    // The leading '&' is dropped only when div is the sole parameter: "?a=1&div=5"
                    // loses "&div=5", and "?div=5" loses "div=5", leaving a bare '?'.
                    var tokenToRemove = string.Format((query.Count == 1) ? "{0}={1}" : "&{0}={1}", Key, key);

                    //// strip division out of query
                    var adjustedUri = request.RequestUri.OriginalString.Replace(tokenToRemove, string.Empty);
                    // The URI is rewritten before the request continues, so later handlers and
                    // controllers see it without div.
                    request.RequestUri = new Uri(adjustedUri, UriKind.Absolute);

                    this.InitializeRequestContext(request, key);
                }
            }

            return base.SendAsync(request, cancellationToken);
        }

        private void InitializeRequestContext(HttpRequestMessage request, string division)
        {
            
            // Relies on HttpContext.Current being set for the request thread.
            var identity = HttpContext.Current.User.Identity;
            if (identity.IsAuthenticated)
            {
                if (request.RequestUri.LocalPath.Contains("ClaimForm"))
                {
                    var formsIdentity = identity as System.Web.Security.FormsIdentity;
                    if (formsIdentity != null)
                    {
                        var userData = new UserDataCookie(formsIdentity.Ticket.UserData);
                        
                        var context = this.kernel.Get<RequestContext>();
                        context.Initialize(userData.ServerId, division, userData.UserId == null ? null : (long?)Convert.ToInt64(userData.UserId), userData.Roles);
                    }
                }
                else
                {
                    var context = this.kernel.Get<RequestContext>();

                    string serverId = request.Headers.GetValues("Server-ID").FirstOrDefault();
                    string userId = request.Headers.GetValues("User-ID").FirstOrDefault();
                    string roles = request.Headers.GetValues("Roles").FirstOrDefault();
                    // Session-ID is optional and becomes an empty string when absent; the other
                    // three headers are read without a presence check.
                    string session = request.Headers.Contains("Session-ID") ? request.Headers.GetValues("Session-ID").FirstOrDefault() : string.Empty;
                    List<string> roleList = new List<string>();
                    foreach (string role in roles.Split(','))
                    {
                        roleList.Add(role.Trim());
                    }
                    long userIdLong;
                    // A User-ID that does not parse leaves userIdLong at 0.
                    long.TryParse(userId, out userIdLong);

                    //// the claimed user and roles must match the authenticated ticket
                    var ticketIdentity = identity as System.Web.Security.FormsIdentity;
                    if (ticketIdentity == null)
                    {
                        return;
                    }

                    var ticketData = new UserDataCookie(ticketIdentity.Ticket.UserData);
                    // Rejects the request when the ticket has no user, when its user differs from
                    // the header's, or when any non-empty header role is missing from the ticket's
                    // roles. The header may list fewer roles than the ticket: header "A, " trims
                    // to "A" and "" and passes against ticket roles A and B.
                    if (ticketData.UserId == null || Convert.ToInt64(ticketData.UserId) != userIdLong || roleList.Any(r => r.Length > 0 && !ticketData.Roles.Contains(r)))
                    {
                        return;
                    }

                    context.Initialize(serverId, division, userIdLong, roleList, session);
                }
            }
        }

        private const string Key = "div";
        private readonly IKernel kernel;
    }
}
