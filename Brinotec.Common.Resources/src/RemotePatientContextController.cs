/*
 * Sets the patient context on the back end for the current user and facility. Post passes the
 * patient id, the injected unit of work, and the user and facility from the shared request context
 * to the remote patient context service, which makes the call. The context must already hold a
 * user and a facility. No value is returned, so Web API answers with no content.
 */
namespace Brinotec.Common.Resources
{
    using System.Web.Http;
    using Brinotec.Common.Services;
    using Brinotec.Infrastructure.Core;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of patient context setting operations.
    /// </summary>
    public class RemotePatientContextController : ApiController
    {
        /// <summary>
        /// The query repository.
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// The context holding user and facility data.
        /// </summary>
        private readonly RequestContext context;

        /// <summary>
        /// The remote patient context RPC service.
        /// </summary>
        private readonly IRemotePatientContextService remotePatientContextService;

        /// <summary>
        /// The unit of work.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemotePatientContextController" /> class.
        /// </summary>
        /// <param name="repository">The query repository.</param>
        /// <param name="remotePatientContextService">The remote patient context RPC service.</param>
        /// <param name="unitOfWork">The unit of work.</param>
        /// <param name="context">The context.</param>
        public RemotePatientContextController(
            IQueryRepository repository,
            IRemotePatientContextService remotePatientContextService,
            IUnitOfWork unitOfWork,
            RequestContext context)
        {
            this.repository = repository;
            this.context = context;
            this.remotePatientContextService = remotePatientContextService;
            // All four dependencies are injected and kept for the controller's lifetime. Post uses
            // the service, the unit of work and the context.
            this.unitOfWork = unitOfWork;
        } 
        #region POST methods

        /// <summary>
        /// Sets a patient's context by calling SP in M
        /// </summary>
        /// <param name="patientId">The patient identifier.</param>
        [ApiDoc("Sets a patient's context by calling SP in M")]
        public void Post([FromBody] string patientId)
        {
            // The user and facility are read from the request context at call time and passed to
            // the service as strings.
            this.remotePatientContextService.SetRemotePatientContext(this.unitOfWork, patientId, this.context.User.ToString(), this.context.Facility.ToString());
        }
        #endregion
    }
}
