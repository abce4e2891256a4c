/*
 * Admits a patient through the visit service and turns its string result into a bus reply. The
 * handler first sets the patient context, then passes the message fields, the current user and the
 * facility to AdmitPatient. A result with no '^' is an admission id: admission and
 * sensitive-patient events are raised and a Success reply carries the id. A result containing '^'
 * is an error, and its second piece goes back as the error text. Failures while raising events or
 * replying become error codes.
 */
using System;
using System.Globalization;
using System.Linq;
using Brinotec.Common.Models;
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
  public class AdmitPatientHandler : IMessageHandler<AdmitPatient>
  {
    private readonly RequestContext context;
    private readonly IDomainRepository repository;
    private readonly IBus bus;
    private readonly IADTService service;
    private readonly IPatientContextService patientContextService;
    private readonly IUnitOfWork unitOfWork;
    private readonly IAdtVisitService adtVisitService;

    public AdmitPatientHandler(RequestContext context, IDomainRepository repository, IBus bus, IADTService service, IPatientContextService patientContextService, IUnitOfWork unitOfWork, IAdtVisitService adtVisitService)
    {
      this.context = context;
      this.repository = repository;
      this.bus = bus;
      this.service = service;
      this.patientContextService = patientContextService;
      this.unitOfWork = unitOfWork;
      this.adtVisitService = adtVisitService;
    }


    public void Handle(AdmitPatient message)
    {
      // The patient context is set first, before the admission is written through the visit
      // service.
      patientContextService.SetPatientContext(unitOfWork, message.PatientId);
      // With no current user, the service gets a null user id.
      string userId = context.User.HasValue? context.User.Value.ToString() : null;
      // The boolean flag is sent to the service as the string "1" or "0".
      string excludeFromDirectory = message.ExcludeFromDirectory ? "1" : "0";
      var admissionId = adtVisitService.AdmitPatient(userId, context.Facility, message.PatientId, message.AdmissionDateTime, message.ShortDiagnosis, message.WardLocationId.ToString(),
                                                     message.RoomBedId.ToString(), message.AdmissionSourceUb04Id, message.FacilityMovementTypeId.ToString(), 
                                                     message.FacilityTreatingSpecialtyId, message.AdmittingProviderId, message.AttendingPhysicianId, message.AdmissionTypeUb04Id
                                                     , message.ConditionId, excludeFromDirectory, message.ReferringProvider, message.TransferFacilityId, message.Diagnosis);

      //send a response message of an error description back
      string[] result = admissionId.Split('^');
      // For a result "x^text", Split gives ["x", "text"] with Length 2, so admissionId becomes
      // "text", the error text, and the id branch below is skipped.
      if (result.Length >= 2)
      {
        admissionId = result[1];
      }

      if (admissionId != null && (result.Length < 2))
      {
        // Only event raising and the reply are guarded here; an exception from AdmitPatient above
        // is not caught by this block.
        try
        {
          DomainEvents.Raise(new SignalInpatientAdmissionChanged { InpatientAdmissionId = admissionId.ToString(CultureInfo.InvariantCulture), Action = InpatientAdmissionAction.Admit });
          DomainEvents.Raise(new ADTActionTakenTrackSensitivePatient { PatientId = message.PatientId });
          bus.Reply(new MessageResponse(message.MessageId, admissionId.ToString(CultureInfo.InvariantCulture), ResponseType.Success));
        }
        catch (System.Exception wse)
        {

          // The inner exception is tested in order: an exact RowLockingException type, then a lock
          // message matched in upper case, then a strict subclass of NHibernate's ADOException,
          // and otherwise a generic code. The first match wins.
          if (wse.InnerException != null && wse.InnerException.GetType() == typeof(RowLockingException))
          {
            // Error replies in this block carry a null message id, unlike the error reply at the
            // end of the method.
            bus.Reply(new MessageResponse(null, null, ResponseType.Error, CommonErrorCodes.RECORD_LOCKING_ISSUE.ToString()));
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
