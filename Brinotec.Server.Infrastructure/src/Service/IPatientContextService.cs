/*
 * Sets the current patient for work done through the supplied unit of work.
 */
using Brinotec.Infrastructure.Core;

namespace Brinotec.Infrastructure.Service
{
    public interface IPatientContextService
    {
        void SetPatientContext(IUnitOfWork unitOfWork, string patientId);
    }
}
