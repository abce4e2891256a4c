/*
 * Records a new authorization date on a ward. The handler checks the ward id and loads the ward
 * location and the ward model under the same numeric id. It then builds an entry with the optional
 * bed type, appends it to the ward definition's list, saves the ward, and replies with the new
 * entry's id.
 */
using System;
using System.Linq;
using Brinotec.Common.Messages;
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Repository;
using Brinotec.Modules.Adt.Domain.Domain;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Shared.Models;

namespace Brinotec.Modules.Adt.Domain.MessageHandlers
{
  public class AddAuthorizationDateToWardHandler : IMessageHandler<AddAuthorizationDateToWard>
  {
    private readonly RequestContext context;
    private readonly IDomainRepository repository;
    private readonly IBus bus;
    
    public AddAuthorizationDateToWardHandler(IDomainRepository repository, IBus bus, RequestContext  requestContext)
    {
      context = requestContext;
      this.bus = bus;
      this.repository = repository;
      
    }

    public void Handle(AddAuthorizationDateToWard message)
    {
      // A null, empty or whitespace ward id is rejected before any lookup, so nothing is loaded or
      // saved.
      if (string.IsNullOrWhiteSpace(message.WardLocationId))
      {
        throw new ArgumentException();
      }

      // long.Parse throws on a non-numeric id such as "12a", so only digit strings reach the
      // repository.
      var wardDef = repository.GetById<WardLocationEntity>(long.Parse(message.WardLocationId));

      var ihsward = repository.GetById<Common.Models.Ward>(long.Parse(message.WardLocationId));
      
      // A blank BedTypeId leaves the entry with no bed type; otherwise the id is used as given,
      // without parsing.
      var bedType = (string.IsNullOrWhiteSpace(message.BedTypeId))
                      ? null
                      : repository.GetById<AuthorizationDateBedType>(message.BedTypeId);

      var newEntry = new AuthorizationDateEntity()
                                                    {
                                                      BedType = bedType,
                                                      DateOfAuthorization = message.DateOfAuthorization,
                                                      NumberOfBeds = message.NumberOfBeds,
                                                      GarralinWardDefinition = ihsward
                                                    };
      // The entry is stored only through the ward definition's collection, and saving the ward on
      // the next line persists it.
      wardDef.WardDefinition.AuthorizationDates.Add(newEntry);
      repository.SaveChanges(wardDef);

      // Saving the ward definition fills in the new entry's id.
      bus.Reply(new MessageResponse(message.MessageId, newEntry.Id, ResponseType.Success ));

    }
  }
}
