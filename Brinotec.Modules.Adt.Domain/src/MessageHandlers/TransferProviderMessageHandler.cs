/*
 * Moves an admitted patient to another treating specialty and attending physician through
 * IAdtVisitService, on behalf of the user in the request context. A result containing "^" becomes
 * an error reply. Any other non-null result raises two domain events and is returned as the reply
 * payload. Errors thrown while raising events or replying are mapped to error codes, as in the
 * Garralin change handler. With no user, or a null result from the service, the reply carries no
 * payload.
 */
namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    using System;
    using Infrastructure.Core;
    using Infrastructure.Events;
    using Infrastructure.Repository;
    using Brinotec.Common.Constants;
    using Brinotec.Common.Messages;
    using Brinotec.Infrastructure.Service;
    using Messages;
    using NHibernate;
    using Brinotec.Modules.Adt.Shared.Signals;
    using Brinotec.Modules.Adt.Domain.Events;
    using NHibernate.Cache.Extensions.Exceptions;
    using Services;

    /// <summary>
    ///     Handles messages that transfer an admitted patient to another provider.
    /// </summary>
    public class TransferProviderMessageHandler : IMessageHandler<TransferProvider>
    {      
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        /// <summary>
        /// Per-request context supplying the acting user and facility.
        /// </summary>
        private readonly RequestContext context;
        /// <summary>
        /// Injected but not used in this handler.
        /// </summary>
        private readonly IADTService service;
        private readonly IAdtVisitService adtVisitService;

        public TransferProviderMessageHandler(IDomainRepository repository, IBus bus, RequestContext context,IADTService service,IAdtVisitService adtVisitService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
            this.adtVisitService = adtVisitService;
        }

        public void Handle(TransferProvider message)
        {
            // User is an optional value; when it is missing or empty, no transfer is attempted and
            // control goes straight to the final empty reply.
            string user = this.context.User != null && this.context.User.HasValue ? this.context.User.Value.ToString() : null; 
            if (user != null)
            {                
                // The admission id is passed as text; the service result serves both as the
                // success payload and as the error carrier.
                var transferMessageResponse = this.adtVisitService.TransferSpecialty(user, this.context.Facility, message.PatientId, message.TransferDateTime, message.TreatingSpecialtyId, message.AttendingPhysicianId, message.Diagnosis, message.AdmissionId.ToString());               
                // A "code^text" result is an error reply with the text, as in the specialty handler.
                if (transferMessageResponse != null && transferMessageResponse.Contains("^"))
                {
                    // Only the part after the first caret is sent; for example, "E12^Invalid date"
                    // sends "Invalid date", and "a^b^c" sends "b".
                    this.bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.ApplicationError, transferMessageResponse.Split('^')[1]));
                    return;
                }
                // Non-null without a caret is treated as success.
                if (transferMessageResponse != null)
                {
                    try
                    {                       
                        // Events are raised before the success reply, so if a handler throws, the
                        // catch below sends an error reply instead.
                        DomainEvents.Raise(new SignalInpatientAdmissionChanged
                        {
                            InpatientAdmissionId = message.AdmissionId,
                            Action = InpatientAdmissionAction.Admit
                        });
                        DomainEvents.Raise(new ADTActionTakenTrackSensitivePatient
                        {
                            PatientId = message.PatientId
                        });
                        this.bus.Reply(new MessageResponse(message.MessageId, transferMessageResponse));
                    }
                    catch (Exception exception)
                    {
                        // An exact RowLockingException type match is needed; derived types fall
                        // through to the text checks.
                        if (exception.InnerException != null && exception.InnerException.GetType() == typeof(RowLockingException))
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                        }
                        else
                        {
                            if (exception.InnerException != null)
                            {
                                // Case-insensitive text match on the inner message; returning
                                // prevents a second reply from the checks below.
                                if (exception.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || exception.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                                {
                                    this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                                    return;
                                }
                            }
                            // Only subclasses of ADOException match; ADOException itself gets the
                            // repository code.
                            if (exception.InnerException != null && exception.InnerException.GetType().IsSubclassOf(typeof(ADOException)))
                            {
                                this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.CommonErrorDataBaseException.ToString()));
                            }
                            else
                            {
                                this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainRepositoryException.ToString()));
                            }
                        }
                    }                   
                    // Return so the final empty reply is not sent as well.
                    return;
                }
            }
            // Reached when there is no user or the service returned null; the reply still echoes
            // MessageId.
            this.bus.Reply(new MessageResponse(message.MessageId, null));
        }
    }
}
