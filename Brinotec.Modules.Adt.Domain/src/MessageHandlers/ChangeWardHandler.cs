/*
 * Applies a ChangeWard message to an existing ward. It loads the ward location and the division,
 * nursing service and optional seriously-ill record it refers to. It then writes the message
 * values into the ward location, its hospital location and its ward definition, adds and removes
 * room beds, and saves once. After a successful save it raises WardConfigurationChanged and
 * replies with the ward location id. If the save, the raise or the reply throws, it sends a
 * failure reply whose code is chosen from the inner exception.
 */
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using System;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Common.Constants;
using NHibernate.Cache.Extensions.Exceptions;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
    public class ChangeWardHandler : IMessageHandler<Messages.ChangeWard>
    {
        private readonly RequestContext context;
        private readonly IDomainRepository repository;
        private readonly IBus bus;

        public ChangeWardHandler(IDomainRepository repository, IBus bus, RequestContext requestContext)
        {
            context = requestContext;
            this.bus = bus;
            this.repository = repository;
        }

        /// <summary>
        /// WardId, Abbreviation, DivisionId and NServId must be non-blank. Each check throws
        /// ArgumentNullException before any repository call, so nothing is loaded or replied for a
        /// bad message. SeriouslyIllId may be null.
        /// </summary>
        public void Handle(Messages.ChangeWard message)
        {
            if (string.IsNullOrWhiteSpace(message.WardId))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(message.Abbreviation))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(message.DivisionId))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(message.NServId))
            {
                throw new ArgumentNullException();
            }

            // WardId is parsed as a long. A non-numeric value throws FormatException here, outside
            // the try, so no failure reply is sent for it.
            var wardLocation = this.repository.GetById<WardLocationEntity>(long.Parse(message.WardId));
            var division = this.repository.GetById<Common.Models.MedicalCenterDivision>(message.DivisionId);
            var nursingService = this.repository.GetById<Shared.Models.WardLocationNursingService>(message.NServId);
            // A null SeriouslyIllId skips the lookup, and null is handed on to ChangeWardLocation.
            var seriouslyIll = message.SeriouslyIllId == null ? null : this.repository.GetById<Shared.Models.SeriouslyIll>(message.SeriouslyIllId);

            // The same division is applied to the ward location and to its hospital location. The
            // message Name likewise goes to both.
            wardLocation.ChangeDivision(division);
            wardLocation.ChangeWardLocation(message.Name, nursingService, seriouslyIll,message.PrintOrder);

            wardLocation.HospitalLocation.ChangeDivision(division);
            wardLocation.HospitalLocation.ChangeNameAbbreviation(message.Name, message.Abbreviation);

            wardLocation.WardDefinition.ChangeWardDefinition(message.Abbreviation, message.IcuScuWard, message.ProgressiveCareUnit, message.NumberOfAdultMedicalBeds, message.NumberOfPediatricMedicalBeds,
                                                             message.NumberOfObstetricBeds, message.NumberOfTuberculosisBeds, message.NumberOfSubstanceAbuseBeds, message.NumberOfMentalHealthBeds,
                                                             message.NumberOfIcuScuBeds, message.NumberOfPcuBeds, message.NumberOfAdultSurgicalBeds, message.NumberOfPediatricSurgicalBeds, message.NumberOfNewbordBeds);
            wardLocation.WardDefinition.InactivateReactivateWard(message.Inactive);

            // Room bed ids that load as null are skipped silently. Additions run before removals,
            // so an id listed in both is added and then removed.
            foreach (var roomId in message.AddedRoomBedList)
            {
                var room = this.repository.GetById<Shared.Models.RoomBed>(roomId);

                if (room != null)
                {
                    wardLocation.AddRoomBed(room);
                }
            }
            foreach (var roomId in message.RemovedRoomBedList)
            {
                var room = this.repository.GetById<Shared.Models.RoomBed>(roomId);
                if (room != null)
                {
                    wardLocation.RemoveRoomBed(room);
                }
            }

            // The try covers the save, the event and the success reply. WardConfigurationChanged
            // is raised only after SaveChanges returns.
            try
            {
                this.repository.SaveChanges(wardLocation);
                Brinotec.Infrastructure.Events.DomainEvents.Raise<WardConfigurationChanged>(new WardConfigurationChanged { WardId = message.WardId });
                this.bus.Reply(new MessageResponse(message.MessageId, wardLocation.Id.ToString(), ResponseType.Success, null));
            }
            catch (Exception e)
            {
                // Only the inner exception is examined. An inner exception of exactly type
                // RowLockingException maps to RowLocking.
                if (e.InnerException != null && e.InnerException.GetType() == typeof(RowLockingException))
                {
                    this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RowLocking.ToString()));
                }
                else
                {
                    if (e.InnerException != null)
                    {
                        // The inner message is upper-cased, so the match ignores case; for
                        // example, "could not acquire: cannot acquire lock" maps to RowLocking.
                        // The return stops the ADO check below from sending a second reply.
                        if (e.InnerException.Message.ToUpper().Contains("CANNOT ACQUIRE LOCK") || e.InnerException.Message.ToUpper().Contains("LOCKING CONFLICT"))
                        {
                            this.bus.Reply(new MessageResponse(null, null, ResponseType.Failure, CommonErrorCodes.RowLocking.ToString()));
                            return;
                        }
                    }

                    // IsSubclassOf is strict. An inner exception derived from
                    // NHibernate.ADOException maps to DBError, while ADOException itself, or no
                    // inner exception at all, falls to InternalException.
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
    }
}
