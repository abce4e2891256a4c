/*
 * Handles a ChangeLegalSex message by passing the patient id, legal sex text, source, effective
 * date and entry date to the profile service, then turning its '^'-separated result string into a
 * bus reply. Unlike the handlers that test for a leading "0", the failure test here counts parts.
 * A PatientUpdatedEvent is raised whatever the outcome, before the reply is sent.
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
    public class ChangeLegalSexHandler : IMessageHandler<ChangeLegalSex>
    {
        private readonly IDomainRepository repository;

        private readonly IBus bus;

        private readonly RequestContext context;

        private readonly IPatientProfileService patientProfileService;

        public ChangeLegalSexHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.patientProfileService = patientProfileService;
        }

        /// <summary>
        /// Passes the legal sex, source and dates to the profile service. A result with exactly one
        /// '^' is answered as a failure, with the text after the '^' as its code, whatever the
        /// text before it. Otherwise the reply is the patient id.
        /// </summary>
        public void Handle(ChangeLegalSex message)
        {
            // Looked up by the context's user id when one is set; with no user, the newly
            // constructed Person remains.
            var user = new Person();
            if (this.context.User.HasValue)
            {
                user = this.repository.GetById<Person>(this.context.User.Value.ToString());
            }

            var errorMessage = patientProfileService.SetLegalSex(message.PatientId, message.LegalSexText, message.Source, message.EffectiveDate, message.DateEntered);

            // Example: "0^E3" gives two parts and errorMessage "E3", answered as a failure, and
            // "1^E3" is answered the same way. "0^E3^X" has three parts, so errorMessage is still
            // "E3" but the reply carries the patient id.
            string[] errorSplit = errorMessage.Split(new char[] { '^' });
            if (errorSplit.Length >= 2)
            {
                errorMessage = errorSplit[1];   // Set all errors into first error so that proper response is pushed
            }

            // Raised before the reply and regardless of the result, so listeners hear of an update
            // even when the service refused it.
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            if (errorMessage != null && errorSplit.Length == 2)
            {
                // Only the Reply call is guarded; if it throws, the catch classifies the inner
                // exception and sends another reply with a matching error code.
                try
                {
                    this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, errorMessage.ToString(CultureInfo.InvariantCulture)));
                }
                catch (Exception ex)
                {
                    // Checks run in order: an inner exception of exactly RowLockingException, then
                    // an upper-cased message containing "CANNOT ACQUIRE LOCK" or "LOCKING
                    // CONFLICT", then a type strictly derived from ADOException. Anything else,
                    // including an exception with no inner one, gets the UnhandledException code.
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
                // Success reply pairs the message id with the patient id taken from the message.
                this.bus.Reply(new MessageResponse(message.MessageId, message.PatientId));
            }
        }



    }
}
