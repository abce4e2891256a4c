/*
 * Updates one authorization date on a ward. The handler checks both ids and loads the ward
 * location. It finds the entry by id in the ward definition's list, overwrites its date, bed type
 * and bed count, saves the ward, and replies with the entry's id.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Shared.Models;


namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
  public class ChangeAuthorizationDateOnWardHandler : IMessageHandler<ChangeAuthorizationDateOnWard>
  {
    private readonly IDomainRepository repository;
    private readonly IBus bus;

    public ChangeAuthorizationDateOnWardHandler(IDomainRepository repository, IBus bus)
    {
      this.bus = bus;
      this.repository = repository;
    }

    public void Handle(ChangeAuthorizationDateOnWard message)
    {
      if (string.IsNullOrWhiteSpace(message.WardLocationId))
      {
        throw new ArgumentException();
      }

      // Both ids must be non-blank; either check throws ArgumentException before the repository is
      // touched.
      if (string.IsNullOrWhiteSpace(message.AuthorizationDateId))
      {
        throw new ArgumentException();
      }

      var wardDef = repository.GetById<WardLocationEntity>(long.Parse(message.WardLocationId));
      var bedType = (string.IsNullOrWhiteSpace(message.BedTypeId))
                      ? null
                      : repository.GetById<AuthorizationDateBedType>(message.BedTypeId);

      // The entry is matched by comparing its id with the message's AuthorizationDateId, searching
      // only this ward's dates.
      var author = wardDef.WardDefinition.AuthorizationDates.FirstOrDefault(x => x.Id == message.AuthorizationDateId);
      
      // A blank BedTypeId clears the bed type.
      author.DateOfAuthorization = message.DateOfAuthorization;
      author.BedType = bedType;
      author.NumberOfBeds = message.NumberOfBeds;
      
      // Saving the ward persists the changed entry held in its collection.
      repository.SaveChanges(wardDef);

      bus.Reply(new MessageResponse(message.MessageId, author.Id, ResponseType.Success));

    }
  }
}
