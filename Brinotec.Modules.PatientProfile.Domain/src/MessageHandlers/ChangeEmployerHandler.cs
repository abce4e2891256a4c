/*
 * Applies an employer edit request to a stored employer and answers the sender on the bus. Handle
 * loads the employer, resolves the optional state, applies the name, phone, abbreviation and
 * address changes, then saves inside a try block. A successful save sends a success reply that
 * carries the employer id. A failure is not rethrown: its inner exception is mapped to an error
 * code and sent back as a failure reply.
 */
using System;
using System.Linq;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Domain;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Events;
using Brinotec.Modules.PatientProfile.Messages;

using Brinotec.Infrastructure.Service;
using Brinotec.Common.Messages;
using Brinotec.Common.Constants;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Common.Services;
using Brinotec.Modules.PatientProfile.Domain.Domain;
using Brinotec.Modules.PatientProfile.Services;
using Brinotec.Common.Models;
namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class ChangeEmployerHandler : IMessageHandler<ChangeEmployer>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IPatientProfileService profileService;

        public ChangeEmployerHandler(IDomainRepository repository, IBus bus, IPatientProfileService profileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.profileService = profileService;
        }

        public void Handle(ChangeEmployer message)
        {
            // The lookups and both change calls sit outside the try block, so an exception raised
            // here leaves Handle without any reply being sent.
            var entity = repository.GetById<EmployerEntity>(Convert.ToInt64(message.EmployerId));
            // An empty or null StateId passes null to ChangeAddress and makes no repository
            // lookup.
            var state = !string.IsNullOrEmpty(message.StateId) ? repository.GetById<State>(message.StateId) : null;
            entity.ChangeEmployerInformation(message.Name, message.Phone, message.Abbreviation, profileService);
            entity.ChangeAddress(message.StreetAddress, message.StreetAddressLine2, message.City, state, message.Zip);

            // If bus.Reply throws after the save succeeds, the catch below also runs and sends a
            // failure reply.
            try
            {
                repository.SaveChanges(entity);

                MessageResponse response = new MessageResponse(message.MessageId, entity.Id.ToString(), ResponseType.Success);
                bus.Reply(response);
            }
            catch (Exception ex)
            {
                // Only the inner exception is examined, and its type must be exactly
                // RowLockingException, because a derived type does not match this test. Every
                // failure reply carries null for both the message id and the entity id.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.EMPLOYER_LOCKED.ToString()));
                else if (ex.InnerException != null)
                {
                    // Lock errors that arrive under other exception types are recognised by their
                    // text. ToUpper makes the match case-insensitive, so "Cannot acquire lock" and
                    // "CANNOT ACQUIRE LOCK" both give EMPLOYER_LOCKED.
                    if (ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                        bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.EMPLOYER_LOCKED.ToString()));
                    else if (ex.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                        bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.EMPLOYER_DB_EXCEPTION_OCCURED.ToString()));
                    else
                        bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.SYSTEM_EXCEPTION.ToString()));
                }
                else
                    bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.SYSTEM_EXCEPTION.ToString()));
            }
        }
    }
}
