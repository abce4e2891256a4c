/*
 * Turns flag events into history records. Each handler loads the affected flag or assignment by
 * id, builds or updates its history entity, and saves it with SaveChanges. The handlers for
 * additions always start a fresh history. The change handlers ask IPrfService for the existing
 * history id and treat 0 as none. The acting user comes from the request context through the
 * shared CurrentUser helper.
 */
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Domain.Events;
using Brinotec.Modules.PatientProfile.Services;

namespace Brinotec.Modules.PatientProfile.Domain.EventHandlers
{
    /// <summary>
    /// Writes the history of a new local flag.
    /// </summary>
    public class LocalFlagAddedEventHandler : IEventHandler<LocalFlagAdded>
    {
        private readonly IDomainRepository repository;
        private readonly RequestContext context;

        public LocalFlagAddedEventHandler(IDomainRepository repository, RequestContext context)
        {
            this.repository = repository;
            this.context = context;
        }

        public void Handle(LocalFlagAdded args)
        {
            var history = new PrfLocalFlagHistoryEntity();
            history.AddLocalFlagHistory(repository.GetById<PrfLocalFlagEntity>(args.LocalFlagId), CurrentUser(repository, context));
            repository.SaveChanges(history);
        }

        internal static Person CurrentUser(IDomainRepository repository, RequestContext context)
        {
            // With no user on the request this returns null instead of failing, so the history has
            // no author. Otherwise the user value is turned into a string to load the Person by
            // id.
            return context.User.HasValue ? repository.GetById<Person>(context.User.Value.ToString()) : null;
        }
    }

    /// <summary>
    /// Records who changed a local flag and why, on the flag's history.
    /// </summary>
    public class LocalFlagChangedEventHandler : IEventHandler<LocalFlagChanged>
    {
        private readonly IDomainRepository repository;
        private readonly IPrfService prfService;
        private readonly RequestContext context;

        public LocalFlagChangedEventHandler(IDomainRepository repository, IPrfService prfService, RequestContext context)
        {
            this.repository = repository;
            this.prfService = prfService;
            this.context = context;
        }

        public void Handle(LocalFlagChanged args)
        {
            var historyId = prfService.GetLocalFlagHistoryId(args.LocalFlagId);
            // An id of 0 means the service found no history, so the repository is not queried.
            var history = historyId == 0 ? null : repository.GetById<PrfLocalFlagHistoryEntity>(historyId);
            // This covers both no id and an id that loads nothing. A history is then started with
            // no creator, and the edit below is recorded on it.
            if (history == null)
            {
                history = new PrfLocalFlagHistoryEntity();
                history.AddLocalFlagHistory(repository.GetById<PrfLocalFlagEntity>(args.LocalFlagId), null);
            }

            // This runs after the history is sure to exist, so the editing user and reason are
            // always written, even on a history just created.
            history.UpdateLocalFlagHisotry(LocalFlagAddedEventHandler.CurrentUser(repository, context), args.EditReason);
            repository.SaveChanges(history);
        }
    }

    /// <summary>
    /// Writes the history of a new flag assignment: the new-assignment action, who entered and who
    /// approved it, and the comments.
    /// </summary>
    public class PrfAssignmentAddedEventHandler : IEventHandler<PrfAssignmentAdded>
    {
        private readonly IDomainRepository repository;
        private readonly IPrfService prfService;
        private readonly RequestContext context;

        public PrfAssignmentAddedEventHandler(IDomainRepository repository, IPrfService prfService, RequestContext context)
        {
            this.repository = repository;
            this.prfService = prfService;
            this.context = context;
        }

        public void Handle(PrfAssignmentAdded args)
        {
            // A null or empty ApproverId records no approver, so no Person is looked up by an
            // empty id.
            var approver = string.IsNullOrEmpty(args.ApproverId) ? null : repository.GetById<Person>(args.ApproverId);
            var history = new PrfAssignmentHistoryEntity();
            history.AddAssignmentHistory(repository.GetById<PrfAssignmentEntity>(args.PrfAssignmentId), prfService.GetNewAssignmentAction(),
                LocalFlagAddedEventHandler.CurrentUser(repository, context), approver, args.Comments);
            repository.SaveChanges(history);
        }
    }

    /// <summary>
    /// Records an inactivation, a reactivation or new comments on the history of a flag assignment.
    /// </summary>
    public class PrfAssignmentChangedEventHandler : IEventHandler<PrfAssignmentChanged>
    {
        /// <summary>
        /// Takes no RequestContext, so unlike the other handlers it records no acting user.
        /// </summary>
        private readonly IDomainRepository repository;
        private readonly IPrfService prfService;

        public PrfAssignmentChangedEventHandler(IDomainRepository repository, IPrfService prfService)
        {
            this.repository = repository;
            this.prfService = prfService;
        }

        public void Handle(PrfAssignmentChanged args)
        {
            var historyId = prfService.GetPrfAssignmentHistoryId(args.PrfAssignmentId);
            var history = historyId == 0 ? null : repository.GetById<PrfAssignmentHistoryEntity>(historyId);
            // Unlike local flags, a missing history is not created: the change is dropped and
            // nothing is saved.
            if (history == null)
            {
                return;
            }

            // Inactivate is checked first, so when both flags are true the inactivate action wins.
            // When both are false the action passed is null and only HistoryComments is supplied.
            var action = args.Inactivate ? prfService.GetInactivateAction() : args.Reactivate ? prfService.GetReactivateAction() : null;
            history.UpdateAssignmentHistory(action, args.HistoryComments);
            repository.SaveChanges(history);
        }
    }
}
