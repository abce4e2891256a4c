/*
 * Sets a remote patient context within a caller's unit of work and returns the result as text.
 */
using Brinotec.Infrastructure.Core;

namespace Brinotec.Common.Services
{
    public interface IRemotePatientContextService
    {
        string SetRemotePatientContext(IUnitOfWork unitOfWork, string patientId, string userId, string facilityIen);
    }
}
