/*
 * Implements IPrfService by querying the repository with FirstOrDefault. History lookups return
 * the matching row's ID, or 0 when none exists. Action lookups return the action with a fixed id,
 * or null when no such row exists.
 */
using System;
using System.Linq;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Models;

namespace Brinotec.Modules.PatientProfile.Services
{

	public class PrfService : IPrfService
	{

		private readonly IQueryRepository repository;

		public PrfService( IQueryRepository repository )
		{
			// A null repository is rejected at construction, so no method has to check it.
			if ( repository == null )
				throw new ArgumentNullException();

			this.repository = repository;
		}

		public long GetLocalFlagHistoryId( long localFlagId )
		{
			// No ordering is applied, so when several history rows share the flag, the query
			// decides which row's ID comes back.
			PrfLocalFlagHistory history = repository.Query<PrfLocalFlagHistory>().FirstOrDefault( x => x.FlagName.ID == localFlagId );

			if ( history == null )
				return 0;

			return history.ID;
		}

		public PrfAssignmentHistoryAction GetNewAssignmentAction()
		{
			return repository.Query<PrfAssignmentHistoryAction>().FirstOrDefault( x => x.Id == "1" );
		}

		public long GetPrfAssignmentHistoryId( long prfAssignmentId )
		{
			PrfAssignmentHistory history = repository.Query<PrfAssignmentHistory>().FirstOrDefault( x => x.Assignment.ID == prfAssignmentId );

			if ( history == null )
				return 0;

			return history.ID;
		}

		public PrfAssignmentHistoryAction GetInactivateAction()
		{
			return repository.Query<PrfAssignmentHistoryAction>().FirstOrDefault( x => x.Id == "3" );
		}

		public PrfAssignmentHistoryAction GetReactivateAction()
		{
			return repository.Query<PrfAssignmentHistoryAction>().FirstOrDefault( x => x.Id == "4" );
		}

	}

}
