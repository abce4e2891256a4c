/*
 * Changes an existing inpatient admission. After setting the patient context and loading the
 * admission record, the handler resolves optional related records. It passes their ids, the
 * message fields, the user and the facility to the visit service's UpdateMovement, then reads the
 * string result. A result without '^' counts as success: move and sensitive-patient events are
 * raised and a Success reply carries the returned value. A result containing '^' is an error, and
 * its second piece is sent back as text; failures while raising events or replying become error
 * codes.
 */
using System;
using System.Globalization;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Common.Constants;
using Brinotec.Common.Models;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;

using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Shared.Signals;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
  public class ChangePatientAdmissionHandler : IMessageHandler<ChangePatientAdmission>
  {
    private readonly RequestContext context;
    private readonly IDomainRepository repository;
    private readonly IBus bus;
    private readonly IPatientContextService patientContextService;
    private readonly IUnitOfWork unitOfWork;
    private readonly IADTService service;
    private readonly IAdtVisitService adtVisitService;

    public ChangePatientAdmissionHandler(RequestContext context, IDomainRepository repository, IBus bus, IPatientContextService patientContextService, IUnitOfWork unitOfWork, IADTService service, IAdtVisitService adtVisitService)
    {
      this.context = context;
      this.repository = repository;
      this.bus = bus;
      this.patientContextService = patientContextService;
      this.unitOfWork = unitOfWork;
      this.service = service;
      this.adtVisitService = adtVisitService;
    }

    public void Handle(ChangePatientAdmission message)
    {
      patientContextService.SetPatientContext(unitOfWork, message.PatientId);
      // The admission is loaded by the message's id as a string, and UpdateMovement receives the
      // loaded record's ID, not the message value.
      var admission = repository.GetById<PatientMovement>(message.AdmissionId.ToString());
      // When FacilityTreatingSpecialtyId is empty, specialty stays null, and no specialty ID is
      // passed below. The same holds for the admitting
      // provider and the attending physician.
      var specialty = string.IsNullOrEmpty(message.FacilityTreatingSpecialtyId) ? null : repository.GetById<FacilityTreatingSpecialty>(message.FacilityTreatingSpecialtyId);
      FacilityMovementType encounterType=null ;
      // A FacilityMovementTypeId of 0 means no type is given, so no lookup is made.
      if (message.FacilityMovementTypeId != 0)
      {
        encounterType = repository.GetById<FacilityMovementType>(message.FacilityMovementTypeId);
      }
      AdmissionSource admissionSource = null;
      // The admission source is loaded only when AdmissionSourceUb04Id is non-empty, while the raw
      // id itself is passed to UpdateMovement either way.
      if ( ! string.IsNullOrEmpty(message.AdmissionSourceUb04Id))
      {
        admissionSource = repository.GetById<AdmissionSource>(message.AdmissionSourceUb04Id);
      }
      var attendingPhysician = string.IsNullOrEmpty(message.AttendingPhysicianId) ? null : repository.GetById<Person>(message.AttendingPhysicianId);
      var referringPhysicianId = string.IsNullOrEmpty(message.AdmittingProviderId) ? null : repository.GetById<Person>(message.AdmittingProviderId);

      string userId = context.User.HasValue ? context.User.Value.ToString() : null;
      string excludeFromDirectory = message.ExcludeFromDirectory ? "1" : "0";
      // Ward, bed and movement type ids are numbers turned into strings, so a movement type id of
      // 0 is sent as "0".
      var admissionId = adtVisitService.UpdateMovement(message.PatientId, admission.ID, message.Diagnosis, message.AdmissionDateTime, message.AdmissionSourceUb04Id, message.AdmissionTypeUb04Id,
                                                     message.WardLocationId.ToString(),
                                                     message.RoomBedId.ToString(), specialty != null ? specialty.ID : null, referringPhysicianId != null ? referringPhysicianId.Id : null, message.ReferringProvider, attendingPhysician != null ? attendingPhysician.Id : null,
                                                     excludeFromDirectory, message.ShortDiagnosis, 
                                                     message.FacilityMovementTypeId.ToString(), userId, context.Facility);

      //send a response message of an error description back
      string[] result = admissionId.Split('^');
      // For a result "x^text", Split yields two pieces and admissionId becomes "text", the error
      // text, so the success branch below does not run.
      if (result.Length >= 2)
      {
        admissionId = result[1];
      }
      // The patient context is set again after the update, before the events are raised.
      patientContextService.SetPatientContext(unitOfWork, message.PatientId);
      if (admissionId != null && (result.Length < 2))
      {
        // Only event raising and the reply are inside the try; an exception from UpdateMovement or
        // from the lookups above propagates to the caller.
        try
        {
          // The event takes the admission id from the message, while the Success reply below
          // carries the string that UpdateMovement returned.
          DomainEvents.Raise(new SignalInpatientAdmissionChanged { InpatientAdmissionId = message.AdmissionId.ToString(CultureInfo.InvariantCulture), 
                                                                  WardLocationId = message.WardLocationId.ToString(), 
                                                                  Action = InpatientAdmissionAction.Move });
          DomainEvents.Raise(new ADTActionTakenTrackSensitivePatient { PatientId = message.PatientId });
          bus.Reply(new MessageResponse(message.MessageId, admissionId, ResponseType.Success));
          }
        catch (System.Exception wse)
        {

          // The first match wins: an exact RowLockingException type, then a lock message compared
          // in upper case, then a strict ADOException subclass, and otherwise a generic code.
          // These replies keep the message id.
          if (wse.InnerException != null && wse.InnerException.GetType() == typeof(RowLockingException))
          {
            bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, CommonErrorCodes.RECORD_LOCKING_ISSUE.ToString()));
          }
          else if (wse.InnerException != null &&
              ((wse.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK")) || wse.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT")))
          {
            bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, CommonErrorCodes.RECORD_LOCKING_ISSUE.ToString()));
          }
          else if (wse.InnerException != null && wse.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
          {
            bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error,  CommonErrorCodes.DATABASE_EXCEPTION.ToString()));
          }
          else
            bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, CommonErrorCodes.UNEXPECTED_ERROR_NO_MODIFICATION.ToString())); 
      }
      }
      else
        bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Error, result[1]));
    }
  }
}
