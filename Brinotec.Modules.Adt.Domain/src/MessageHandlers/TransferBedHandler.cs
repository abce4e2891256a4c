/*
 * Handles a TransferBed message. AdmissionId and RoomBedId are required. The handler loads the
 * admission, the target room bed and the current user, then lets the admission's SwitchBed decide
 * and apply the move. When SwitchBed returns true, it saves, picks the reply id, and raises three
 * events: an inpatient status update with the new current room, an admission change with the
 * BedType action, and sensitive-patient tracking. It then replies with success. When SwitchBed
 * returns false, nothing is saved and the reply is still a success, with a null result.
 */
using System;
using System.Linq;
using Brinotec.Common.Constants;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Infrastructure.Service;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Common.Models;
using System.Globalization;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    /// <summary>
    /// Moves an admitted patient to another room bed and replies with the id of the movement
    /// that now holds the bed.
    /// </summary>
    public class TransferBedHandler : IMessageHandler<Messages.TransferBed>
    {
        private readonly IDomainRepository repository;
        private readonly IBus bus;
        private readonly IADTService service;
        private readonly RequestContext context;
        public TransferBedHandler(IDomainRepository repository, IBus bus, IADTService service, RequestContext context)
        {
            this.bus = bus;
            this.repository = repository;
            this.service = service;
            this.context = context;
        }

        public void Handle(Messages.TransferBed message)
        {
            if (string.IsNullOrWhiteSpace(message.AdmissionId))
                throw new ArgumentNullException();
            if (string.IsNullOrWhiteSpace(message.RoomBedId))
                throw new ArgumentNullException();

            // Both ids are parsed as longs, so a non-numeric id throws FormatException before any
            // reply is sent.
            var admissionEntity = repository.GetById<PatientAdmissionEntity>(long.Parse(message.AdmissionId));
            var roomBed = repository.GetById<Shared.Models.RoomBed>(long.Parse(message.RoomBedId));
            // With no current user in the context, SwitchBed receives a null user.
            var user = context.User.HasValue ? this.repository.GetById<Person>(context.User.Value.ToString(CultureInfo.InvariantCulture)) : null;
            if (admissionEntity.SwitchBed(service, roomBed, message.TransferDateTime,user))
            {
                try
                {
                    // The reply id chosen after this save is the last transfer in list order whose
                    // Transaction.Id is "2". For example, matching ids 10 then 14 give 14, and no
                    // match gives the admission's own id.
                    this.repository.SaveChanges(admissionEntity);

                    // The reply names the movement SwitchBed gave the bed: the latest physical
                    // transfer, or the admission itself when the stay has none.
                    var transferId = admissionEntity.PatientTransfers.Where(x => x.Transaction.Id == "2").Select(x => x.Id).DefaultIfEmpty(admissionEntity.Id).Last();

                    // The event gets the room bed id parsed again from the message and asks for
                    // the current room to be updated.
                    DomainEvents.Raise<Events.UpdatePatientsInpatientStatus>(new Events.UpdatePatientsInpatientStatus() { PatientId = admissionEntity.Patient.Id, UpdateCurrentRoom = true, RoomBedId = long.Parse(message.RoomBedId) });
                    
                    // Unlike the discharge handler, this event sets no WardLocationId.
                    DomainEvents.Raise<SignalInpatientAdmissionChanged>(new SignalInpatientAdmissionChanged() { InpatientAdmissionId = message.AdmissionId, Action= Shared.Signals.InpatientAdmissionAction.BedType });
                  
                    DomainEvents.Raise<ADTActionTakenTrackSensitivePatient>(new Events.ADTActionTakenTrackSensitivePatient() { PatientId = admissionEntity.Patient.Id.ToString() });
                    
                    bus.Reply(new MessageResponse(message.MessageId, transferId.ToString(CultureInfo.InvariantCulture), ResponseType.Success, null));
                }
                catch (Exception e)
                {
                    // Same failure mapping as ChangeWardHandler: lock errors go to RowLocking, ADO
                    // errors to DBError, and anything else to InternalException.
                    if (e.InnerException != null && e.InnerException.GetType() == typeof(RowLockingException))
                    {
                        this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RowLocking.ToString()));
                    }
                    else
                    {
                        if (e.InnerException != null)
                        {
                            if (e.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || e.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                            {
                                this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RowLocking.ToString()));
                                // The return stops the ADO check below from sending a second
                                // failure reply.
                                return;
                            }
                        }

                        if (e.InnerException != null && e.InnerException.GetType().IsSubclassOf(typeof(NHibernate.ADOException)))
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.DBError.ToString()));
                        }
                        else
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.InternalException.ToString()));
                        }
                    }
                }
            }
            else
            {

                // A move that SwitchBed declines is reported as Success with a null result. A null
                // result is the only sign that nothing changed.
                bus.Reply(new MessageResponse(message.MessageId, null, ResponseType.Success, null));
            }
        }
    }
}
