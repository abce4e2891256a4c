/*
 * Handles a SetSogi message by applying up to four parts in a fixed order (pronouns, legal sex,
 * gender identity, sexual orientation), each only when its id field is non-empty. Pronouns are
 * updated on the loaded Patient entity and saved at once. The other three go through the profile
 * service, whose '^'-separated result is kept in errorSplit and errorMessage, each part
 * overwriting the last. A "0" first part stops the loop and becomes a failure reply with the
 * second part as its code, while parts already applied stay applied. A PatientUpdatedEvent is
 * raised before any reply.
 */
namespace Brinotec.Modules.PatientProfile.Domain.MessageHandlers
{

    using System;
    using System.Globalization;
    using Common.Constants;
    using Common.Messages;
    using Common.Models;
    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;
    using Messages;
    using Services;
    using Domain;
    using Events;
    using Models;
    using NHibernate;
    using NHibernate.Cache.Extensions.Exceptions;

    public class SetSogiHandler : IMessageHandler<SetSogi>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IPatientProfileService patientProfileService;

        public SetSogiHandler(IDomainRepository repository, IBus bus, RequestContext context, IPatientProfileService patientProfileService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.patientProfileService = patientProfileService;
        }

        public void Handle(SetSogi message)
        {
            // The acting user comes from the request context when set; otherwise a new Person is
            // passed to UpdatePronouns.
            var user = new Person();
            if (this.context.User.HasValue)
            {
                user = this.repository.GetById<Person>(this.context.User.Value.ToString());
            }

            // Loaded before the loop and used only by the pronouns part; long.Parse throws on a
            // non-numeric PatientId, so then no part runs.
            var patient = this.repository.GetById<Domain.Patient>(long.Parse(message.PatientId));
            var complete = false;
            var errorMessage = string.Empty;
            string[] errorSplit = null;

            // The counter only drives the switch, fixing the order in which the parts run; values
            // outside 0 to 3 never reach it.
            for (var count = 0; count < 4; count++)
            {
                switch (count)
                {
                    case 0:  // Set Pronouns
                        // This part writes through the entity and saves it directly, leaving
                        // errorSplit untouched, so it never stops the loop.
                        if (!string.IsNullOrEmpty(message.PronounsId))
                        {
                            var pronouns = this.repository.GetById<Pronouns>(message.PronounsId);
                            patient.UpdatePronouns(user, pronouns, message.PronounsOther);
                            this.repository.SaveChanges(patient);
                        }

                        break;
                    case 1:  // Set Legal Sex
                        if (!string.IsNullOrEmpty(message.LegalSexId))
                        {
                            errorMessage = this.patientProfileService.SetLegalSex(message.PatientId, message.LegalSexId, message.LegalDocumentId, message.EffectiveDateLS, message.DateEnteredLS);
                            // A result with no '^' splits into one part and sets complete; "0^..."
                            // gives two parts with "0" first, which the check after the switch
                            // uses to stop.
                            errorSplit = errorMessage.Split(new char[] { '^' });
                            if (errorMessage != null && errorSplit.Length <= 1)
                            {
                                complete = true;
                            }
                        }

                        break;
                    case 2:  // Set Gender Identity
                        if (!string.IsNullOrEmpty(message.GenderIdentityId))
                        {
                            errorMessage = this.patientProfileService.SetGenderIdentity(message.PatientId, message.GenderIdentityId, message.GIOther, message.DateEnteredGI);
                            errorSplit = errorMessage.Split(new char[] { '^' });
                            if (errorMessage != null && errorSplit.Length <= 1)
                            {
                                complete = true;
                            }
                        }

                        break;
                    case 3:  // Set Sexual Orientation
                        if (!string.IsNullOrEmpty(message.SexualOrientationId))
                        {
                            errorMessage = this.patientProfileService.SetSexualOrientation(message.PatientId, message.SexualOrientationId, message.SOOther, message.DateEnteredSO);
                            errorSplit = errorMessage.Split(new char[] { '^' });
                            if (errorMessage != null && errorSplit.Length <= 1)
                            {
                                complete = true;
                            }
                        }

                        break;
                    default:
                        break;
                }

                // Once a service part is refused ("0^text"), the parts after it are not attempted.
                if (errorSplit != null && errorSplit[0] == "0")
                {
                    break;
                }
            }

            // Example: legal sex returns "0^E4", the loop stops at count 1, errorMessage becomes
            // "E4" and the failure reply carries "E4", while gender identity and sexual
            // orientation are never called. A result like "1^X" from the last part run sets
            // errorMessage to "X" but still ends in the success reply.
            if (errorSplit != null && errorSplit.Length >= 2)
            {
                errorMessage = errorSplit[1];   // Set all errors into first error so that proper response is pushed
            }

            // Raised whether the loop finished or stopped on a refusal.
            DomainEvents.Raise(new PatientUpdatedEvent { PatientId = message.PatientId });

            // With no service part attempted, errorSplit is null and errorMessage empty.
            // IsNullOrEmpty is tested first, so errorSplit is never indexed and the success reply
            // is sent.
            if (!string.IsNullOrEmpty(errorMessage) && errorSplit[0] == "0")
            {
                try
                {
                    // The try covers only this Reply; if it throws, the catch replies again with a
                    // code picked from the inner exception. An exact RowLockingException or a lock
                    // message gives LockingError, a strict ADOException subclass gives
                    // DatabaseError, and anything else gives UnhandledException.
                    this.bus.Reply(new MessageResponse(null, null, ResponseType.Failed, errorMessage.ToString(CultureInfo.InvariantCulture)));
                }
                catch (Exception ex)
                {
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
                // Success reply pairs the message id with the patient id from the message.
                this.bus.Reply(new MessageResponse(message.MessageId, message.PatientId));
            }
        }


    }



}
