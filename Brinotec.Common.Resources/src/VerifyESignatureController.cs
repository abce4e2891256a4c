/*
 * Checks a posted electronic signature for the current user at the current facility and reports
 * the outcome as a boolean.
 */
using System.Web.Http;
using Ninject;
using Ninject.Parameters;
using Ninject.Syntax;
using Brinotec.Common.Models;
using Brinotec.Common.Services;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Documentation;
using Brinotec.Infrastructure.Service;

namespace Brinotec.Common.Resources
{
    public class VerifyESignatureController : ApiController
    {
        private readonly IFacilityConfigurationService facilityConfigurationService;
        private readonly IKernel container;
        private readonly RequestContext context;
        private IVerifyESignatureService verifyESignatureService;

        public VerifyESignatureController(RequestContext context, IFacilityConfigurationService facilityConfigurationService, IKernel container)
        {
            this.container = container;
            this.facilityConfigurationService = facilityConfigurationService;
            this.context = context;
            
        }

        [ApiDoc("Verify Electronic Signature"), ApiParameterDoc("VerifyESignature", "")]
        public bool Post(VerifyESignature verifyESignature)
        {
            // The service is resolved from the kernel on each call instead of being injected, and
            // the field is overwritten every time.
            verifyESignatureService = container.Get<IVerifyESignatureService>();
            // The facility and user come from the request context, not from the posted body; only
            // the signatures are taken from the client.
            var response = verifyESignatureService.VerifyESignature(context.Facility, context.User.ToString(), verifyESignature.ESignatures);

            // Any non-empty response counts as verified, so a null or empty response yields false.
            return !string.IsNullOrEmpty(response);
        }
    }
}
