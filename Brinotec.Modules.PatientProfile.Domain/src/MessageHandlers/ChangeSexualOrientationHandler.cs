/*
 * Handles a ChangeSexualOrientation message by passing the patient id, orientation text, other
 * text and entry date to the profile service and answering from the '^'-separated string it
 * returns. A first part of "0" yields a failure reply. Otherwise the reply carries the service's
 * text instead of the patient id. A PatientUpdatedEvent is raised before either reply.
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
    public class ChangeSexualOrientationHandler : IMessageHandler<ChangeSexualOrientation>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly IPatientProfileService patientProfileService;

        public ChangeSexualOrientationHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(ChangeSexualOrientation message)
        {
            // The acting user is read from the request context when present, else left as a new
            // Person.
            var user = new Person();
            if (this.context.User.HasValue)
            {
                user = this.repository.GetById<Person>(this.context.User.Value.ToString());
            }

            var errorMessage = patientProfileService.SetSexualOrientation(message.PatientId, message.SexualOrientationText, message.Other, message.DateEntered);

            // Example: "1^ABC" splits into ["1", "ABC"] and errorMessage becomes "ABC"; since the
            // first part is not "0", the success reply sends "ABC". A result without '^' is sent
            // whole.
            string[] errorSplit = errorMessage.Split(new char[] { '^' });
            if (errorSplit.Length >= 2)
            {
                errorMessage = errorSplit[1];   // Set all errors into first error so that proper response is pushed
            }

            // Raised before the outcome is checked, so it fires for refused changes as well.
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            if (errorMessage != null && errorSplit[0] == "0")
            {
                // Only the Reply call is inside the try; if it throws, the catch picks an error
                // code from the inner exception and replies again.
                try
                {
                    this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, errorMessage.ToString(CultureInfo.InvariantCulture)));
                }
                catch (Exception ex)
                {
                    // Order of checks: exact RowLockingException, then an upper-cased message
                    // naming a lock failure, then a type strictly derived from ADOException.
                    // Everything else, including no inner exception, ends with the
                    // UnhandledException code.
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
                // The second argument here is the service's result text, not message.PatientId as
                // in the gender identity handler.
                this.bus.Reply(new MessageResponse(message.MessageId, errorMessage));
            }
        }


    }
}
