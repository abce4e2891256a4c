/*
 * Handles a RemoveSexualOrientation message by calling the profile service's SetSexualOrientation
 * with the message's patient id, orientation text, other text and entry date, then answering from
 * the '^'-separated result. A first part of "0" produces a failure reply carrying the second part.
 * Any other result is echoed back with the message id. A PatientUpdatedEvent is raised before
 * either reply.
 */
using System;
using System.Globalization;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Services;
using DPatient = Brinotec.Modules.PatientProfile.Domain.Domain.Patient;
using Brinotec.Modules.PatientProfile.Domain.Events;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{
    public class RemoveSexualOrientationHandler : IMessageHandler<RemoveSexualOrientation>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly IPatientProfileService patientProfileService;

        public RemoveSexualOrientationHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(RemoveSexualOrientation message)
        {
            // The acting user is loaded by the context's user id when present; otherwise a new
            // Person is kept.
            var user = new Person();
            if (this.context.User.HasValue)
            {
                user = this.repository.GetById<Person>(this.context.User.Value.ToString());
            }

            var errorMessage = patientProfileService.SetSexualOrientation(message.PatientId, message.SexualOrientationText, message.Other, message.DateEntered);

            // Example: "0^E9" becomes ["0", "E9"] with errorMessage "E9", so the failure branch
            // replies with "E9". For "1" alone, errorSplit has one part and errorMessage stays
            // "1".
            string[] errorSplit = errorMessage.Split(new char[] { '^' });
            if (errorSplit.Length >= 2)
            {
                errorMessage = errorSplit[1];   // Set all errors into first error so that proper response is pushed
            }

            // Raised ahead of the outcome check, so it goes out whether or not the service
            // accepted the change.
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            if (errorMessage != null && errorSplit[0] == "0")
            {
                // Guarding only the Reply means the catch handles a failed send of the failure
                // reply, replying again with a code chosen from the inner exception.
                try
                {
                    this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, errorMessage.ToString(CultureInfo.InvariantCulture)));
                }
                catch (Exception ex)
                {
                    // Checked in order: exact RowLockingException, then an upper-cased message
                    // with "CANNOT ACQUIRE LOCK" or "LOCKING CONFLICT", then a strict ADOException
                    // subclass. Anything else, or no inner exception, gives UnhandledException.
                    if (ex.InnerException != null && ex.InnerException.GetType() == typeof(RowLockingException))
                    {
                        this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.LockingError.ToString()));
                    }
                    else
                    {
                        if (ex.InnerException != null && ((ex.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")) || (ex.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))))
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.LockingError.ToString()));
                        }
                        else
                        {
                            if (ex.InnerException != null && ex.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                            {
                                this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, CommonErrorCodes.DatabaseError.ToString()));
                            }
                            else
                            {
                                this.bus.Reply(new MessageResponse(CommonErrorCodes.UnhandledException.ToString(), null));
                            }
                        }
                    }
                }
            }
            else
            {
                // On success the reply carries errorMessage, which here is the service result or
                // its second part, rather than the patient id.
                this.bus.Reply(new MessageResponse(message.MessageId, errorMessage));
            }
        }

    }


}
