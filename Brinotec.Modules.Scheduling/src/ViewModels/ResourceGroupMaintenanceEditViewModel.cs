/*
 * Edits one scheduling resource group, either new or loaded from the server, along with its list
 * of ResourceGrouvellaTo members, and saves it as a message. Initialize reads the
 * "ResourceGroupId" navigation parameter. When it is present, the group is fetched, and the
 * ResourceGroup setter maps it onto the bindable properties. Commands add and remove members and
 * mark the form dirty. ExecuteDefaultCommand then sends AddResourceGroup when ResourceGroupId is 0
 * and ChangeResourceGroup otherwise. On success it publishes a change event and navigates back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive;
using System.Windows.Input;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using AutoMapper;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.Util;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Infrastructure.Util;
using Brinotec.Modules.Scheduling.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Validators;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    using System.Collections.ObjectModel;
    using Client.Infrastructure.Events;
    using Common.Messages;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Regions;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResourceGroupMaintenanceEditViewModel : TableMaintenanceItemEditViewModel
    {
        #region Fields

        /// <summary>
        /// Entity last loaded from the server; the editable properties below are filled from it by
        /// mapping, not read from it directly.
        /// </summary>
        private SchedulingResourceGroup _resourceGroup;
        private string _name;
        private DateTime? _inactivationDate;
        private ObservableCollection<ResourceGrouvellaTo> _grouvellaTos;
        private long _resourceGroupId;
        private ResourceGrouvellaTo _selectedGrouvellaTo;
        private ObservableCollection<ResourceGrouvellaTo> _grouvellaToResults;
        #endregion

        #region Constructors
        
        /// <summary>
        /// All collections start empty rather than null, so bindings and the add and remove
        /// handlers can use them before any data arrives.
        /// </summary>
        public ResourceGroupMaintenanceEditViewModel()
        {
            Validator = new ResourceGroupMaintenanceEditViewModelValidator();
            GrouvellaToResults = new ObservableCollection<ResourceGrouvellaTo>();
            GrouvellaTos = new ObservableCollection<ResourceGrouvellaTo>();
            RemoveGrouvellaTo = new DelegateCommand<ResourceGrouvellaTo>(OnRemoveGrouvellaTo);
            GrouvellaToSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGrouvellaToSearch);
            GrouvellaToSelected = new DelegateCommand<ResourceGrouvellaTo>(OnGrouvellaToSelected);
        }
        #endregion

        #region Overrides

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            
            // An absent or empty parameter means a new item; ResourceGroupId then stays 0, which
            // later selects AddResourceGroup.
            var resourceGroupId = navigationContext.Parameters["ResourceGroupId"];

            // new item
            if (String.IsNullOrEmpty(resourceGroupId))
            {
                // Dirty tracking starts only after the form holds its starting values. For an
                // existing group, that happens in the completion callback below, after mapping.
                BeginDirtyTracking();
                IsBusy = false;
                SetDefaultFocus = true;
                SetSecondaryFocus = false;
                return;
            }

            // Convert.ToInt64 throws FormatException if the parameter is not numeric text.
            ResourceGroupId = Convert.ToInt64(resourceGroupId);
            IsBusy = true;
            
            // The original string id is passed to the query. Busy state, focus and dirty tracking
            // end in the completion callback, not in onNext, so they wait until the stream
            // completes.
            DataQueryService.GetDataItem<SchedulingResourceGroup>("SchedulingResourceGroup", resourceGroupId, true).Subscribe(x =>
            {
                ResourceGroup = x;

            }, () =>
            {
                BeginDirtyTracking();
                IsBusy = false;
                SetDefaultFocus = true;
                SetSecondaryFocus = false;
            });
        }

        public override String ToString()
        {
            return "Resource Group";
        }

        public SchedulingResourceGroup ResourceGroup
        {
            get { return _resourceGroup; }
            set
            {
                // Mapping runs before the field is stored, copying the entity's values onto this
                // view model's properties as the mapper configuration defines. Setters such as
                // Name run here, so validation fires during loading.
                Mapper.Map(value, this);
                _resourceGroup = value;
                RaisePropertyChanged(() => ResourceGroup);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
                // Name revalidates on every change; the other properties do not.
                Validate();
            }
        }

        public DateTime? InactivationDate
        {
            get { return _inactivationDate; }
            set
            {
                _inactivationDate = value;
                RaisePropertyChanged(() => InactivationDate);
            }
        }

        public ObservableCollection<ResourceGrouvellaTo> GrouvellaTos
        {
            get { return _grouvellaTos; }
            set
            {
                _grouvellaTos = value;
                RaisePropertyChanged(() => GrouvellaTos);
            }
        }

        public long ResourceGroupId
        {
            get { return _resourceGroupId; }
            set
            {
                _resourceGroupId = value;
                RaisePropertyChanged(() => ResourceGroupId);
            }
        }

        public ICommand GrouvellaToSelected { get; set; }
 
        public ICommand GrouvellaToSearchCommand { get; set; }

        public ICommand RemoveGrouvellaTo { get; set; }

        public ResourceGrouvellaTo SelectedGrouvellaTo
        {
            get { return _selectedGrouvellaTo; }
            set
            {
                _selectedGrouvellaTo = value;
                RaisePropertyChanged(() => SelectedGrouvellaTo);
            }
        }

        public ObservableCollection<ResourceGrouvellaTo> GrouvellaToResults
        {
            get { return _grouvellaToResults; }
            set
            {
                _grouvellaToResults = value;
                RaisePropertyChanged(() => GrouvellaToResults);
            }
        }

        /// <summary>
        /// The form is marked dirty even when the pick is a duplicate. Duplicates are detected by
        /// ID, so a different instance with an existing ID is not added.
        /// </summary>
        private void OnGrouvellaToSelected(ResourceGrouvellaTo grouvellaTo)
        {
            IsDirty = true;

            // First exit if list already contains this item
            if (GrouvellaTos.FirstOrDefault(x => x.ID == grouvellaTo.ID) != null)
            {
                return;
            }

            GrouvellaTos.Add(grouvellaTo);
        }

        /// <summary>
        /// Dirty is set before the null check, so a null argument still marks the form dirty.
        /// Remove uses the collection's default equality, not the ID match used when adding.
        /// </summary>
        private void OnRemoveGrouvellaTo(ResourceGrouvellaTo grouvellaTo)
        {
            IsDirty = true;

            if (grouvellaTo == null)
            {
                return;
            }

            GrouvellaTos.Remove(grouvellaTo);
        }
        #endregion

        #region Default Commands
        /// <summary>
        /// An unchanged form closes without saving or validating. A failed validation returns with
        /// the form left open.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                this.KeepAlive = false;
                this.GoBack();
                return;
            }

            if (!Validate())
            {
                return;
            }

            var messages = new List<IMessage>();

            // Zero means the item was never loaded, as Initialize leaves it for a new item.
            if (this.ResourceGroupId == 0)
            {
                var message = new AddResourceGroup();
                Mapper.Map(this, message);
               
                // The full current member list is sent as GrouvellaTosAdded, as ID strings; with
                // no members the property is left as the mapper set it.
                if (GrouvellaTos != null && GrouvellaTos.Count > 0)
                {
                    message.GrouvellaTosAdded =
                        new List<string>(GrouvellaTos.Select(x => x.ID.ToString()));
                }

                messages.Add(message);
            }
            else
            {
                var message = new ChangeResourceGroup();
                Mapper.Map(this, message);

                // As with the add message, the whole current member list is sent as
                // GrouvellaTosAdded.
                if (GrouvellaTos != null && GrouvellaTos.Count > 0)
                {
                    message.GrouvellaTosAdded =
                        new List<string>(GrouvellaTos.Select(x => x.ID.ToString()));
                }

                messages.Add(message);
            }

            if (messages.Count == 0)
            {
                return;
            }

            // One message is sent, so x[0] is its response. On failure, ResponseCode is used as
            // the key into SchedulingErrorStrings. DefaultCommandCompletedObserver is completed in
            // both cases.
            this.MessageService.Execute(messages.ToArray()).Subscribe(x =>
            {
                if (x[0].ResponseType == ResponseType.Success)
                {
                    this.EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                    this.KeepAlive = false;
                    this.GoBack();
                }
                else
                {
                    this.RaiseErrorNotification(this.ToString(),
                        SchedulingErrorStrings.ResourceManager.GetString(x[0].ResponseCode));
                }

                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        #endregion
    }
}
