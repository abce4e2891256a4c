/*
 * Builds a scheduling resource group from an AddResourceGroup message, optionally with an
 * inactivation date and its GrouvellaTos, saves it and replies with its ID as a string.
 */
namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    using System;
    using System.Linq;

    using Brinotec.Modules.Scheduling.Messages;
    using Brinotec.Modules.Scheduling.Models;

    using Infrastructure.Core;
    using Infrastructure.Repository;

    public class AddResourceGroupHandler : IMessageHandler<AddResourceGroup>
    {
        private readonly IQueryRepository repository;

        private readonly IBus bus;

        public AddResourceGroupHandler(IQueryRepository repository, IBus bus)
        {
            this.repository = repository;
            this.bus = bus;
        }

        public void Handle(AddResourceGroup message)
        {
            var resourceGroup = new SchedulingResourceGroup { Name = message.Name };

            // DateTime.MinValue means no date was given, so InactivationDate is left unset.
            if (message.InactivationDate != DateTime.MinValue) 
            {
                resourceGroup.InactivationDate = message.InactivationDate;
            }

            // A null list leaves GrouvellaTos untouched; each id must convert to Int64 or
            // Convert throws.
            if (message.GrouvellaTosAdded != null)
            {
                resourceGroup.GrouvellaTos = message.GrouvellaTosAdded.Select(resId => this.repository.GetById<ResourceGrouvellaTo>(Convert.ToInt64(resId))).ToList();
            }

            repository.SaveChanges(resourceGroup);
            // ID is read only after SaveChanges, so any value assigned during the save is what the
            // reply carries.
            bus.Reply(new Common.Messages.MessageResponse(message.MessageId, resourceGroup.ID.ToString()));
        }
    }
}
