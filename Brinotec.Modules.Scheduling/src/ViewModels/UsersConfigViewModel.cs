/*
 * Holds the clinic's providers and users as edited on this tab, along with the removed items and
 * the newly chosen default provider that the configuration screen later sends. Provider changes
 * set the changed flag and publish ClinicProvidersChangedEvent; adding or removing a user only
 * sets the flag. Dirty reports true when the flag is set or when the users' current rights differ
 * from the snapshot taken when ResourceUsers was assigned. Both person searches use the same
 * PersonSearch query and fill separate result lists.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Models;
using Brinotec.Modules.Scheduling.Events;
using Brinotec.Modules.Scheduling.Models;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    /// <summary>
    /// The providers and users tab of the clinic configuration. What is added, removed or made
    /// default here is sent by the configuration screen (AddClinicUsers, RemoveClinicUsers,
    /// AddClinicProviders, SetDefaultClinicProvider, RemoveClinicProviders).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UsersConfigViewModel : ViewModelBase
    {
        private ObservableCollection<ClinicProvider> clinicProviders = new ObservableCollection<ClinicProvider>();
        private ObservableCollection<ResourceUserModel> resourceUsers = new ObservableCollection<ResourceUserModel>();
        /// <summary>
        /// One Rights string per user, in collection order, as it was when ResourceUsers was last
        /// assigned.
        /// </summary>
        private List<string> loadedUserRights = new List<string>();
        private ClinicProvider selectedClinicProvider;
        private ResourceUserModel selectedResourceUser;
        private ClinicProvider defaultClinicProvider;
        /// <summary>
        /// Set by every add, remove or default change and never reset in this class.
        /// </summary>
        private bool changed;

        public UsersConfigViewModel()
        {
            RemovedProviders = new List<ClinicProvider>();
            RemovedResourceUsers = new List<ResourceUserModel>();
            ProviderSearchResults = new ObservableCollection<Person>();
            UserSearchResults = new ObservableCollection<Person>();
            // The provider and user searches issue the same query; they differ only in the list
            // they fill.
            ProviderSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(args => SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, ProviderSearchResults));
            UserSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(args => SearchResults.Fill(DataQueryService.GetDataItems<Person>("PersonSearch", "Search", SearchResults.Text(args)), args, UserSearchResults));
            AddProviderCommand = new DelegateCommand<Person>(OnAddProvider);
            RemoveProviderCommand = new DelegateCommand<ClinicProvider>(OnRemoveProvider);
            SetDefaultProviderCommand = new DelegateCommand<ClinicProvider>(OnSetDefaultProvider);
            AddUserCommand = new DelegateCommand<Person>(OnAddUser);
            RemoveUserCommand = new DelegateCommand<ResourceUserModel>(OnRemoveUser);
        }

        public ObservableCollection<ClinicProvider> ClinicProviders
        {
            get { return clinicProviders; }
            set { clinicProviders = value; RaisePropertyChanged(() => ClinicProviders); }
        }

        /// <summary>
        /// The clinic's users with their rights; the rights as loaded are remembered, so a change
        /// of a right makes the tab dirty.
        /// </summary>
        public ObservableCollection<ResourceUserModel> ResourceUsers
        {
            get { return resourceUsers; }
            set
            {
                resourceUsers = value;
                // The snapshot is taken only on assignment, so the loaded users must be assigned
                // as a whole. Items added to the collection later are compared against this old
                // snapshot. A null value makes Select throw ArgumentNullException.
                loadedUserRights = value.Select(Rights).ToList();
                RaisePropertyChanged(() => ResourceUsers);
            }
        }

        public List<ClinicProvider> RemovedProviders { get; private set; }

        public List<ResourceUserModel> RemovedResourceUsers { get; private set; }

        /// <summary>
        /// The provider made the clinic's default here; null while the default is unchanged.
        /// </summary>
        public ClinicProvider DefaultClinicProvider
        {
            get { return defaultClinicProvider; }
            set { defaultClinicProvider = value; RaisePropertyChanged(() => DefaultClinicProvider); }
        }

        public ClinicProvider SelectedClinicProvider
        {
            get { return selectedClinicProvider; }
            set { selectedClinicProvider = value; RaisePropertyChanged(() => SelectedClinicProvider); }
        }

        public ResourceUserModel SelectedResourceUser
        {
            get { return selectedResourceUser; }
            set { selectedResourceUser = value; RaisePropertyChanged(() => SelectedResourceUser); }
        }

        public ObservableCollection<Person> ProviderSearchResults { get; private set; }

        public ObservableCollection<Person> UserSearchResults { get; private set; }

        public ICommand ProviderSearchCommand { get; private set; }

        public ICommand UserSearchCommand { get; private set; }

        public ICommand AddProviderCommand { get; private set; }

        public ICommand RemoveProviderCommand { get; private set; }

        public ICommand SetDefaultProviderCommand { get; private set; }

        public ICommand AddUserCommand { get; private set; }

        public ICommand RemoveUserCommand { get; private set; }

        public bool Dirty()
        {
            // SequenceEqual is order-sensitive, so a reordered user list also counts as dirty. A
            // user with Id "7" and only CanModifyAppointments set contributes
            // "7:TrueFalseFalseFalse".
            return changed || !ResourceUsers.Select(Rights).SequenceEqual(loadedUserRights);
        }

        private void OnAddProvider(Person person)
        {
            // A null person, or one whose Id already matches a listed provider, is ignored.
            if (person == null || ClinicProviders.Any(x => x.Provider != null && x.Provider.Id == person.Id))
            {
                return;
            }

            // The first provider added to an empty list is flagged as the default on the item
            // itself, without setting DefaultClinicProvider.
            ClinicProviders.Add(new ClinicProvider { Provider = person, DefaultProvider = ClinicProviders.Count == 0 });
            ProvidersChanged();
        }

        private void OnRemoveProvider(ClinicProvider provider)
        {
            if (provider == null)
            {
                return;
            }

            ClinicProviders.Remove(provider);
            // Only providers whose Transient is false are recorded for removal; the others simply
            // leave the list.
            if (!provider.Transient)
            {
                RemovedProviders.Add(provider);
            }

            // Clearing this keeps a removed provider from being sent as the default.
            if (DefaultClinicProvider == provider)
            {
                DefaultClinicProvider = null;
            }

            ProvidersChanged();
        }

        private void OnSetDefaultProvider(ClinicProvider provider)
        {
            if (provider == null)
            {
                return;
            }

            // Afterwards only the given provider carries the default flag, provided it is in the
            // list.
            foreach (var clinicProvider in ClinicProviders)
            {
                clinicProvider.DefaultProvider = clinicProvider == provider;
            }

            // A provider whose Transient is true is flagged on the item but leaves
            // DefaultClinicProvider null.
            DefaultClinicProvider = provider.Transient ? null : provider;
            ProvidersChanged();
        }

        private void OnAddUser(Person person)
        {
            if (person == null || ResourceUsers.Any(x => x.User != null && x.User.Id == person.Id))
            {
                return;
            }

            // A new user starts with CanModifyAppointments as the only right set here.
            ResourceUsers.Add(new ResourceUserModel { User = person, CanModifyAppointments = true });
            // Re-adding a person removed earlier takes them off the removal list, so they are not
            // sent as both added and removed.
            RemovedResourceUsers.RemoveAll(x => x.User != null && x.User.Id == person.Id);
            changed = true;
        }

        private void OnRemoveUser(ResourceUserModel user)
        {
            if (user == null)
            {
                return;
            }

            ResourceUsers.Remove(user);
            RemovedResourceUsers.Add(user);
            changed = true;
        }

        /// <summary>
        /// Listeners of ClinicProvidersChangedEvent are told after every provider change.
        /// </summary>
        private void ProvidersChanged()
        {
            changed = true;
            EventAggregator.Publish(new ClinicProvidersChangedEvent());
        }

        /// <summary>
        /// A user without a User gets an empty Id part; the four flags are appended as True or
        /// False in a fixed order.
        /// </summary>
        private static string Rights(ResourceUserModel user)
        {
            return (user.User != null ? user.User.Id : string.Empty) + ":" + user.CanModifyAppointments + user.CanModifySchedule + user.CanOverbook + user.MasterOverbook;
        }
    }
}
