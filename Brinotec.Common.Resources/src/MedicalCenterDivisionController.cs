/*
 * Lists the medical center divisions that belong to the facility in the current request context.
 * It returns an unexecuted query that the Queryable attribute can refine. The context must already
 * carry a numeric facility.
 */
namespace Brinotec.Common.Resources
{
    using System;
    using System.Linq;
    using System.Web.Http;
    using Brinotec.Common.Models;
    using Brinotec.Infrastructure.Core;
    using Brinotec.Infrastructure.Documentation;
    using Brinotec.Infrastructure.Repository;

    /// <summary>
    /// Encapulates set of operations on a BMW.MEDICAL_CENTER_DIVISION entity.
    /// </summary>
    public class MedicalCenterDivisionController : ApiController
    {
        /// <summary>
        /// The repository.
        /// </summary>
        private readonly IQueryRepository repository;

        /// <summary>
        /// The request context.
        /// </summary>
        private readonly RequestContext requestContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalCenterDivisionController" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="requestContext">The request context.</param>
        public MedicalCenterDivisionController(IQueryRepository repository, RequestContext requestContext)
        {
            this.repository = repository;
            // The request context is read on each call, not copied here, so Get sees whatever
            // facility the context holds at that time.
            this.requestContext = requestContext;
        }

        #region GET methods

        /// <summary>
        /// Gets an IQueryable of medical center divisions from the BMW.MEDICAL_CENTER_DIVISION table
        /// </summary>
        /// <returns>
        /// The requested IQueryable of medical center divisions
        /// </returns>
        [Queryable]
        [ApiDoc("Gets an IQueryable of medical center divisions from the BMW.MEDICAL_CENTER_DIVISION table")]
        public IQueryable<MedicalCenterDivision> Get()
        {
          // The facility is converted to long inside the expression, so a non-numeric facility
          // makes Convert.ToInt64 fail when the query runs.
          return this.repository.Query<MedicalCenterDivision>().Where(x => x.Institution.ID == Convert.ToInt64(this.requestContext.Facility)); 
        }
        #endregion
    }
}
