/*
 * Changes a user's verify code at one facility. Post looks up the facility configuration and
 * initializes the shared request context with it. Only then does it resolve the authentication
 * service from the Ninject kernel, so the service is built after the facility is known. The
 * service's message string is returned to the caller unchanged.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Web.Http;

    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Core;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Service;
    using Ninject;

    /// <summary>
    /// Encapulates set of verification code changing operations on a sign-on/authorization service.
    /// </summary>
    public class CredentialsController : ApiController
    {
        /// <summary>   The FAC. </summary>
        private readonly IFacilityConfigurationService facilityConfigurationService;

        /// <summary>
        /// The container for Dependency Injection.
        /// </summary>
        private readonly IKernel container;

        /// <summary>
        /// The context holding user and facility data.
        /// </summary>
        private readonly RequestContext context;

        /// <summary>   The authentication service. </summary>
        private IAuthenticationService authenticationService; 

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsController" /> class.
        /// </summary>
        /// <param name="container">The container containing the services and repositories.</param>
        /// <param name="facilityConfigurationService">The facility configuration service.</param>
        /// <param name="context">The context.</param>
        public CredentialsController(IKernel container, IFacilityConfigurationService facilityConfigurationService, RequestContext context)
        {
            this.facilityConfigurationService = facilityConfigurationService;
            this.context = context;
            // The kernel is kept, rather than the authentication service itself, so that the
            // service can be resolved later, after the context is initialized.
            this.container = container;
        }

        #region POST Methods

        /// <summary>
        /// Modify Verify Code that changes IA (Internet Authentication), VISN &amp; User
        /// </summary>
        /// <param name="credentials">Access &amp; Verify code, change filter code</param>
        /// <returns>System Message</returns>
        [ApiDoc("Modify Verify Code")]
        [ApiParameterDoc("credentials", "")]
        public string Post(ModifyCredentials credentials)
        {
            var facilityConfiguration = this.facilityConfigurationService.Get(credentials.FacilityId);

            // An unknown FacilityId yields a null configuration. The request then stops with an
            // ArgumentNullException naming credentials, before the context is touched.
            if (facilityConfiguration == null)
            {
                throw new ArgumentNullException("credentials");
            }

            // The context gets the configuration id and the facility id as sent. The user is null
            // because nobody is authenticated at this point.
            this.context.Initialize(facilityConfiguration.Id, credentials.FacilityId, null);

            // The service is resolved only after Initialize, not through the constructor. This
            // order matters if the service's dependencies read the request context when they are
            // created.
            this.authenticationService = container.Get<IAuthenticationService>();

            // The access code, old and new verify codes and facility id are passed straight
            // through. The returned string is the system message sent back to the client.
            return this.authenticationService.ModifyVerifyCode(credentials.AccessCode, credentials.OldVerifyCode, credentials.NewVerifyCode, credentials.FacilityId);
        }
        #endregion
    }
}
