/*
 * Declares lookups for PRF history and assignment actions: history ids found by local flag or
 * assignment id, and the actions for a new assignment, inactivation and reactivation.
 */
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Services
{
	public interface IPrfService
	{
			long GetLocalFlagHistoryId( long localFlagId );
			PrfAssignmentHistoryAction GetNewAssignmentAction();
			long GetPrfAssignmentHistoryId( long prfAssignmentId );
			PrfAssignmentHistoryAction GetInactivateAction();
			PrfAssignmentHistoryAction GetReactivateAction();
	}

}
