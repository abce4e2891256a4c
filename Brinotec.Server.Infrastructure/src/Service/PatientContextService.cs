/*
 * Sets the request's current patient in the database by running the named query
 * SetRemotePatientContext on the caller's unit-of-work session, with the patient id, the request
 * user's id and the request's facility as positional parameters.
 */
using System.Globalization;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure.Service
{
    /// <summary>
    /// Makes the patient the current one of the request's user and division, through the named
    /// query SetRemotePatientContext.
    /// </summary>
    public class PatientContextService : IPatientContextService
    {
        private readonly RequestContext context;

        public PatientContextService(RequestContext context)
        {
            this.context = context;
        }

        private static string CustomSql
        {
            get { return "SetRemotePatientContext"; }
        }

        public void SetPatientContext(IUnitOfWork unitOfWork, string patientId)
        {
            var query = unitOfWork.Session.GetNamedQuery(CustomSql);
            query.SetParameter(0, patientId);
            // With no user on the request, null is bound as the second parameter; otherwise the id
            // is formatted with the invariant culture.
            query.SetParameter(1, context.User.HasValue ? context.User.Value.ToString(CultureInfo.InvariantCulture) : null);
            query.SetParameter(2, context.Facility);
            // UniqueResult only runs the query here, and its result is discarded.
            query.UniqueResult();
        }
    }
}
