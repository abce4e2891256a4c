/*
 * Transfers an admitted patient to another treating specialty when a TransferSpecialty message
 * arrives, and answers on the bus. Handle takes the user and facility from the request context and
 * asks the visit service to perform the transfer. It reads the string result as either a success
 * value or a '^'-separated error. On success it sets the patient context through the injected unit
 * of work, raises an admission-changed signal and a sensitive-patient tracking event, then replies
 * with the result. Failures in that step are mapped from the inner exception to common error
 * codes, while exceptions from the transfer call itself are not caught here.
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
    ///     Handles messages that transfer an admitted patient to another treating specialty.
    /// </summary>
    public class TransferSpecialtyMessageHandler : IMessageHandler<TransferSpecialty>
    {      
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly RequestContext context;
        private readonly IADTService service;
        private readonly IPatientContextService patientContextService;
        /// <summary>
        /// The unit of work is only used to set the patient context after a successful transfer.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;
        private readonly IAdtVisitService adtVisitService;

        public TransferSpecialtyMessageHandler(IDomainRepository repository, IBus bus, RequestContext context, IADTService service, IPatientContextService patientContextService,IUnitOfWork unitOfWork,IAdtVisitService adtVisitService)
        {
            this.repository = repository;
            this.bus = bus;
            this.context = context;
            this.service = service;
            this.patientContextService = patientContextService;
            this.unitOfWork = unitOfWork;
            this.adtVisitService = adtVisitService;
        }

        public void Handle(TransferSpecialty message)
        {
            // Without a user in the request context nothing is transferred, and only the final
            // empty reply is sent.
            string user = this.context.User != null && this.context.User.HasValue ? this.context.User.Value.ToString() : null;
            if (user != null)
            {                
                // The target is FacilityTreatingSpecialtyId, and the admission id is passed as
                // text.
                var transferMessageResponse = this.adtVisitService.TransferSpecialty(user,this.context.Facility,message.PatientId,message.TransferDateTime, message.FacilityTreatingSpecialtyId,message.AttendingPhysicianId,message.Diagnosis,message.AdmissionId.ToString());
                // The result uses '^' as a separator; two or more parts mean an error, whose text
                // is the second part. This call throws if the service returns null.
                var errorResponse = transferMessageResponse.Split(new char[] { '^' });
                // For example "E1^Bed taken" splits into two parts, so the text becomes "Bed
                // taken"; with "A^B^C" only "B" is kept. A result without '^' splits into one part
                // and is treated as success.
                if (errorResponse.Length >= 2)
                {
                    transferMessageResponse = errorResponse[1];
                }
                // After the split this result is never null, so only the error check decides which
                // path is taken.
                if (transferMessageResponse != null && errorResponse.Length < 2)
                {
                    try
                    {
                        // The patient context is set before the events are raised, inside the
                        // guarded block.
                        this.patientContextService.SetPatientContext(this.unitOfWork, message.PatientId);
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
                        // The exact type is compared, so a subclass of RowLockingException does
                        // not match here and falls through to the message checks below.
                        if (exception.InnerException != null && exception.InnerException.GetType() == typeof(RowLockingException))
                        {
                            // Error replies in this catch carry no message id, unlike the replies
                            // outside it.
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                        }
                        else
                        {
                            if (exception.InnerException != null)
                            {
                                // Upper-casing makes the match ignore case, so lock errors in any
                                // casing map to the locking code.
                                if (exception.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || exception.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                                {
                                    this.bus.Reply(new MessageResponse(null, null, ResponseType.ApplicationError, CommonErrorCodes.DomainUnderLockingReplicationInProcess.ToString()));
                                    return;
                                }
                            }
                            // IsSubclassOf is false for ADOException itself, so an inner exception
                            // of exactly that type gets the repository error code below. An
                            // exception with no inner exception gets that code too.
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
                    // Returning keeps the empty reply below from going out after a success or an
                    // error reply.
                    return;
                }
                else
                {
                    // This branch is reached only when the split found a separator, so index 1
                    // always exists here.
                    this.bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.ApplicationError, errorResponse[1]));
                    return;
                }

            }
            this.bus.Reply(new MessageResponse(message.MessageId, null));        
        }
    }
}
