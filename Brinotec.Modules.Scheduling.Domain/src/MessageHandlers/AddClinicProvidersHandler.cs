/*
 * Adds providers to a clinic. The clinic is loaded by ID, and each listed provider is looked up as
 * a Person and passed to the clinic with its DefaultProvider flag. Then a
 * ClinicConfigurationChanged event is raised, the clinic is saved, and the clinic's ID is sent
 * back on the bus.
 */
#region Using Directives
using Brinotec.Infrastructure.Core;
using Brinotec.Infrastructure.Events;
using Brinotec.Infrastructure.Repository;
using System;
using Model = Brinotec.Modules.Scheduling.Domain.Domain;
using Message = Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Domain.Events;
using Brinotec.Common.Messages;

#endregion

namespace Brinotec.Modules.Scheduling.Domain.MessageHandlers
{
    /// <summary>
    /// Class used to Handle the AddClinicProvider
    /// </summary>
    public class AddClinicProvidersHandler : IMessageHandler<Brinotec.Modules.Scheduling.Messages.AddClinicProviders>
    {
        #region Private Properties
        private readonly IDomainRepository _repository;
        private readonly IBus _bus;

        #endregion

        #region Ctor

        public AddClinicProvidersHandler(IDomainRepository repository, IBus bus)
        {
            this._repository = repository;
            this._bus = bus;
        }
        #endregion

        #region Handle
        /// <summary>
        /// Method used to add a new ClinicProvider.
        /// </summary>
        /// <param name="message">AddClinicProvider Object.</param>
        public void Handle(Brinotec.Modules.Scheduling.Messages.AddClinicProviders message)
        {
            // Convert.ToInt64 turns a null ClinicId into 0 and throws on non-numeric text.
            var clinic = this._repository.GetById<Model.Clinic>(Convert.ToInt64(message.ClinicId));

            foreach (var item in message.ClinicProviders)
            {
                // A null or empty ProviderId skips the lookup and hands AddProvider a null
                // provider.
                var provider = string.IsNullOrEmpty(item.ProviderId) ? null : this._repository.GetById<Brinotec.Common.Models.Person>(item.ProviderId);
                clinic.AddProvider(provider, item.DefaultProvider);
            }
            DomainEvents.Raise(new ClinicConfigurationChanged
            {
                ClinicId = message.ClinicId
            });

            this._repository.SaveChanges(clinic);
            // The reply carries the clinic's own ID, not the IDs of the providers.
            this._bus.Reply(new MessageResponse(message.MessageId, clinic.Id.ToString()));
        }
        #endregion
    }
}
