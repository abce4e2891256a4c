/*
 * Moves an admitted patient to another ward and, when asked, to another specialty. The handler
 * checks the admission and ward ids, calls the visit service's TransferWard, and treats a result
 * without '^' as success. It then calls TransferSpecialty if a specialty or attending physician is
 * given, and stops with an Error reply if that result contains '^'. Otherwise it sets the patient
 * context, raises transfer and sensitive-patient events, and replies Success with the ward
 * transfer's result. Exceptions in this second stage become error codes.
 */
using System;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Common.Constants;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Modules.Adt.Shared.Signals;


namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
  public class TransferWardHandler : IMessageHandler<TransferWard>
  {
    private readonly IDomainRepository repository;
    private readonly IBus bus;
    private readonly IADTService service;
    private readonly RequestContext context;
    private readonly IPatientContextService patientContextService;
    private readonly IUnitOfWork unitOfWork;
    private readonly IAdtVisitService adtVisitService;

    public TransferWardHandler(IDomainRepository repository, IBus bus, IADTService service, RequestContext context, IPatientContextService patientContextService, IUnitOfWork unitOfWork, IAdtVisitService adtVisitService)
    {
      this.repository = repository;
      this.bus = bus;
      this.service = service;
      this.context = context;
      this.patientContextService = patientContextService;
      this.unitOfWork = unitOfWork;
      this.adtVisitService = adtVisitService;
    }

    public void Handle(TransferWard message)
    {
      // A blank AdmissionId or a ward id of 0 or less throws ArgumentNullException before any
      // service call.
      if (string.IsNullOrWhiteSpace(message.AdmissionId))
      {
        throw new ArgumentNullException();
      }

      if (message.WardLocationId <= 0)
      {
        throw new ArgumentNullException();
      }
      // With no current user, both services get a null user id.
      string userId=  context.User.HasValue ? context.User.Value.ToString() : null;
      var admissionId = adtVisitService.TransferWard(userId,context.Facility, message.PatientId, message.TransferDateTime, message.WardLocationId.ToString(), message.RoomBedId.ToString(), message.AdmissionId.ToString());

      //send a response message of an error description back
      string[] result = admissionId.Split('^');
      // For a ward result "x^text", admissionId becomes "text", so the branch below is skipped and
      // "text" is returned as the error.
      if (result.Length >= 2)
      {
        admissionId = result[1];
      }

      if (admissionId != null && (result.Length < 2))
      {
        // TransferWard above runs outside this try, but the specialty call is guarded, so its
        // exceptions become error codes.
        try
        {
          // TransferSpecialty is skipped only when both SpecialtyId and AttendingPhysicianId are
          // null or empty. For example, an empty SpecialtyId with a physician id still makes the
          // call.
          if (!(string.IsNullOrEmpty(message.SpecialtyId) && string.IsNullOrEmpty(message.AttendingPhysicianId)))
          {
            string transferSpecialtyResultNEW = adtVisitService.TransferSpecialty(userId, context.Facility, message.PatientId, message.TransferDateTime, message.SpecialtyId,
              message.AttendingPhysicianId, message.Comments, message.AdmissionId.ToString());
            
            // The ward result pieces are no longer needed here, so result is reused for the
            // specialty result.
            result = null;
            result = transferSpecialtyResultNEW.Split('^');
            if (result.Length >= 2)
            {
              transferSpecialtyResultNEW = result[1];
            }

            // A specialty error sends an Error reply and stops, so the batch is rolled back.
            if ((transferSpecialtyResultNEW != null) && (result.Length >= 2))
            {            
              bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, result[1]));
              return;
            }            
          }

          // The patient context is set only here, after both service calls and just before the
          // events.
          patientContextService.SetPatientContext(unitOfWork, message.PatientId);
          // The event takes the admission id from the message, while the Success reply carries the
          // TransferWard result.
          DomainEvents.Raise(new SignalInpatientAdmissionChanged { InpatientAdmissionId = message.AdmissionId, Action = InpatientAdmissionAction.Transfer });
          DomainEvents.Raise(new ADTActionTakenTrackSensitivePatient { PatientId = message.PatientId });
          bus.Reply(new MessageResponse(message.MessageId, admissionId, ResponseType.Success));
        }
        catch (System.Exception wse)
        {

          // The first match wins: an exact RowLockingException, then a lock message in upper case,
          // then a strict ADOException subclass, and otherwise a generic code. These replies carry
          // a null message id.
          if (wse.InnerException != null && wse.InnerException.GetType() == typeof(RowLockingException))
          {
            bus.Reply(new MessageResponse(null, null, ResponseType.Error,CommonErrorCodes.RECORD_LOCKING_ISSUE.ToString()));
          }
          else if (wse.InnerException != null && 
              ((wse.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")) || wse.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
          {
            bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.RECORD_LOCKING_ISSUE.ToString()));
          }
          else if (wse.InnerException != null && wse.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
          {
            bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.DATABASE_EXCEPTION.ToString()));
          }
          else
            bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.UNEXPECTED_ERROR_NO_MODIFICATION.ToString()));
        }
      }
      else
        bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, result[1]));
    }
  }
}
