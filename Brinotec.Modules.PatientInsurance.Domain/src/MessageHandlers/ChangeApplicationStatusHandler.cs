/*
 * Changes an application's overall status. The handler loads the application and its latest
 * submission for the current user, then resolves the optional submitter, submission channel and
 * status. It records a status date on that submission and, for one status, a new set of submission
 * dates on the application. It then saves and turns any save failure into an error reply whose
 * code separates lock conflicts, database errors and other failures.
 */
using System;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Domain.Domain;
using Brinotec.Modules.PatientInsurance.Services;


namespace Brinotec.Modules.PatientInsurance.Domain.MessageHandlers
{
    public class ChangeApplicationStatusHandler : IMessageHandler<ChangeApplicationStatus>
    {
                private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientInsurance patientInsurance;
        private readonly RequestContext context;

        public ChangeApplicationStatusHandler(IDomainRepository repository, IBus bus, IPatientInsurance patientInsurance, RequestContext context)
        {
            this.repository = repository;
            this.bus = bus;
            this.patientInsurance = patientInsurance;
            this.context = context;
        }


        public void Handle(Messages.ChangeApplicationStatus message)
        {
            var entity = repository.GetById<ApplicationObtained>(message.ParentId);
            var person = repository.GetById<Person>(context.User.ToString());
            var latestSub = entity.GetLatestSubmission(person);
     

            var submittedBy = string.IsNullOrEmpty(message.SubmittedById) ? null : repository.GetById<Person>(message.SubmittedById);
            var submittedVia = string.IsNullOrEmpty(message.ApplicationSubmittedViaId) ? null : repository.GetById<ApplicationSubmittedVia>(message.ApplicationSubmittedViaId);
            var applicationStatus = string.IsNullOrEmpty(message.StatusId) ? null : repository.GetById<OverallStatusOfApplication>(message.StatusId);
            // The status is assigned before the null check, so an empty StatusId clears the
            // application's status and adds no status date.
            entity.OverallStatusOfApplication = applicationStatus;

            if(applicationStatus != null)
            {
                // Only a status whose Id equals "R" also records submission dates on the
                // application; every other status records just the status date.
                if (applicationStatus.Id.Equals("R"))
                {
                    latestSub.AddStatusDate(message.StatusDate, applicationStatus.Id, patientInsurance);
                    entity.AddSubmissionDates(submittedBy, message.DateApplicationSubmitted, submittedVia,message.ReasonForSubmission);
                }
                else
                {
                    latestSub.AddStatusDate(message.StatusDate, applicationStatus.Id, patientInsurance);
                }
            }
            
            
            // Only the save and the reply are inside the try, so a failed lookup above throws to
            // the caller instead of producing an error reply.
            try
            {
                repository.SaveChanges(entity);
                var response = new MessageResponse(message.MessageId, entity.Id, ResponseType.Ok);
                bus.Reply(response);
            }
            catch(Exception ex)
            {
                // The checks run in order. An inner exception that is exactly a
                // RowLockingException gives ConcurrencyError. Inner text containing CANNOT ACQUIRE
                // LOCK or LOCKING CONFLICT, in any case, also gives ConcurrencyError. An inner
                // exception deriving from NHibernate.ADOException, though not one of exactly that
                // type, gives DatabaseError.
                if(ex.InnerException != null && ex.InnerException.GetType() == typeof(NHibernate.Cache.Extensions.Exceptions.RowLockingException))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.ConcurrencyError.ToString()));
                }
                else if(ex.InnerException != null && (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.ConcurrencyError.ToString()));
                }
                else if(ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                {
                    bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.DatabaseError.ToString()));
                }
                else
                {
                    // Only this unknown-error reply carries the message id; the three replies
                    // above send null for it.
                    bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, CommonErrorCodes.UnknownError.ToString()));
                }                
            }
        }
    }
}
