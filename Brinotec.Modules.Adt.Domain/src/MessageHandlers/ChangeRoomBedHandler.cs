/*
 * Edits a room bed. The handler renames it and sets its description and phone, adds and removes
 * the wards allowed to assign it, saves, drops the cached room bed and replies with its id. A name
 * already taken by another bed raises a domain event and stops before any change. Save failures
 * are mapped to error codes in the same order as in the admission handlers.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Domain.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Services;
using Brinotec.Modules.Adt.Shared.Models;
using NHibernate;
using NHibernate.Cache.Extensions.Exceptions;
using Brinotec.Common.Constants;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
  public class ChangeRoomBedHandler : IMessageHandler<ChangeRoomBed>
  {
    private readonly IDomainRepository repository;
    private readonly IBus bus;
    private readonly IADTService adtService;
    private readonly ISessionFactory sessionFactory;

    public ChangeRoomBedHandler(IDomainRepository repository, IBus bus, IADTService adtService, ISessionFactory sessionFactory)
    {
      this.bus = bus;
      this.adtService = adtService;
      this.sessionFactory = sessionFactory;
      this.repository = repository;

    }

    public void Handle(ChangeRoomBed message)
    {
      // A blank RoomBedId throws ArgumentException, and a non-numeric one fails in long.Parse
      // below.
      if (string.IsNullOrWhiteSpace(message.RoomBedId))
      {
        throw new ArgumentException();
      }

      var roomBed = repository.GetById<RoomBedEntity>(long.Parse(message.RoomBedId));
      
      // The uniqueness check runs only when the name changes, so saving a bed under its own name
      // never triggers it. For example, renaming "A" to "B" when "B" exists raises
      // RoomBedAlreadyCreated and returns without any bus reply.
      if (roomBed.Name != message.Name && adtService.IsRoomBedCreated(message.Name))
      {
        DomainEvents.Raise(new RoomBedAlreadyCreated());
        return;
      }

      // A blank DescriptionId clears the description; otherwise the id is looked up as given.
      var description = (string.IsNullOrWhiteSpace(message.DescriptionId)) ? null : repository.GetById<RoomBedDescription>(message.DescriptionId);

      roomBed.ChangeRoomBed(message.Name, description, message.BedPhone);

      // Each added ward id is parsed as a number and gets a new link entity that points at both
      // this bed and that ward.
      foreach (var injectedWard in message.WardsWhichCanAssign)
      {
        var wardEntity = new WardsWhichCanAssignEntity();
        var ward = repository.GetById<WardLocationEntity>(long.Parse(injectedWard));
        wardEntity.RoomBed = roomBed;
        wardEntity.WardWhichCanAssign = ward;
        roomBed.Wards.Add(wardEntity);
      }

      foreach (var removedWardWhichCanAssign in message.RemovedWardsWhichCanAssign)
      {
        if (removedWardWhichCanAssign.Contains("||"))//included so check is not done with a "" id
        {
          var removedWardEntity = repository.GetById<WardsWhichCanAssignEntity>(removedWardWhichCanAssign);
          // The removal is applied only if the loaded link exists and belongs to this bed's Wards
          // collection.
          if ((removedWardEntity != null) && (roomBed.Wards.Contains(removedWardEntity)))
          {
            roomBed.Wards.Remove(removedWardEntity);
          }
        }
      }

      try
      {
        repository.SaveChanges(roomBed);
        // After a successful save, the second-level cache entry for RoomBed with this id is
        // evicted, so later reads load the updated bed from the database.
        sessionFactory.Evict(typeof(RoomBed), message.RoomBedId); 
        bus.Reply(new MessageResponse(message.MessageId, roomBed.Id.ToString(), ResponseType.Success));
      }
      catch (System.Exception wse)
      {
        // Only SaveChanges, the eviction and the reply are guarded, and these error replies carry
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
  }
}
