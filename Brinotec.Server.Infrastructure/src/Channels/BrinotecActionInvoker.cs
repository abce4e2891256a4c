/*
 * Runs each Web API action through the base invoker. For actions or controllers marked with
 * PatientLoggingAttribute whose query mentions "patient", it also records the access through
 * IBusaTrackingService. The tracking call combines several values: the user and facility from the
 * kernel's RequestContext, the patient value from the query, the request path, the action's
 * ApiDocAttribute text and the code "Q". The task from the base invoker is returned unchanged;
 * only the tracking call itself is guarded.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using Brinotec.Infrastructure.Core;
using System.Web.Http.Filters;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Service;
using Ninject;

namespace Brinotec.Infrastructure.Channels
{
    public class BrinotecActionInvoker : ApiControllerActionInvoker
    {
        private readonly ILogger logger;
        private readonly IKernel kernel;

        /// <summary>
        /// Web API keeps one invoker for all requests, so the request's services are taken from
        /// the kernel when a request needs them.
        /// </summary>
        public BrinotecActionInvoker(ILogger logger, IKernel kernel)
        {
            this.logger = logger;
            this.kernel = kernel;
        }

        public override Task<HttpResponseMessage> InvokeActionAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            var result = base.InvokeActionAsync(actionContext, cancellationToken);

            if (result.Exception != null)
            {
                logger.Error("Web API Error", result.Exception);
            }

            if (LogHttpRequest(actionContext))
            {
                var action = actionContext.Request.RequestUri.AbsolutePath;
                // Takes the first '&'-separated query part that contains "patient". For
                // "?patient=123&x=1" that part is "?patient=123"; its leading '?' stays, but it
                // lands before the '='.
                var patientNumber =
                    actionContext.Request.RequestUri.Query.Split('&')
                        .FirstOrDefault(x => x.Contains("patient"));

                if (patientNumber != null)
                {
                    var context = this.kernel.Get<RequestContext>();
                    // Only a part with exactly one '=' yields a value: "?patient=123" gives "123",
                    // while "patient" or "patient=1=2" give null.
                    var hrn = patientNumber.Split('=').Count() == 2 ? patientNumber.Split('=')[1] : null;
                    var userId = context.User.HasValue ? context.User.Value.ToString() : null;

                    // A failing tracking call is logged and swallowed, so it cannot change the
                    // response.
                    try
                    {
                        this.kernel.Get<IBusaTrackingService>().SetBusaTracking(userId, context.Facility, hrn, action,
                            GetControllerDescription(actionContext), "Q");
                    }
                    catch (Exception e)
                    {
                        logger.Error("BUSA SP CALL: ", e);
                    }
                }
            }

            return result;
        }

        private static string GetControllerDescription(HttpActionContext actionContext)
        {
            var description = actionContext.ActionDescriptor.GetCustomAttributes<ApiDocAttribute>().FirstOrDefault();

            return description == null ? null : description.Documentation;
        }

        /// <summary>
        /// Determines whether to log a Http request
        /// </summary>
        private static bool LogHttpRequest(HttpActionContext actionContext)
        {
            // Both conditions must hold: the attribute sits on the action or its controller, and
            // "patient" appears anywhere in the raw query, which also matches a name such as
            // "outpatient".
            return
                (actionContext.ActionDescriptor.GetCustomAttributes<PatientLoggingAttribute>().Any() ||
                 actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<PatientLoggingAttribute>()
                     .Any()) &&
                actionContext.Request.RequestUri.Query.Contains("patient");
        }
    }
}
