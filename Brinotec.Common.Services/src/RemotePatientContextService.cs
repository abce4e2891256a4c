/*
 * Runs the SetRemotePatientContext named query in the caller's session. It binds patient, user and
 * facility as positional parameters and returns the single result as a string.
 */
using Brinotec.Infrastructure;
using Brinotec.Infrastructure.Core;

namespace Brinotec.Common.Services
{
    public class RemotePatientContextService : IRemotePatientContextService
    {
        private static string CustomSql => "SetRemotePatientContext";

        public string SetRemotePatientContext(IUnitOfWork unitOfWork, string patientId, string userId, string facilityIen)
        {
            var setPatientContextSQL = unitOfWork.Session.GetNamedQuery(CustomSql);
            setPatientContextSQL.SetParameter(0, patientId);
            setPatientContextSQL.SetParameter(1, userId);
            setPatientContextSQL.SetParameter(2, facilityIen);
            // UniqueResult expects at most one row, and calling ToString on a null result throws.
            var result = setPatientContextSQL.UniqueResult();

            return result.ToString();
        }
    }
}
