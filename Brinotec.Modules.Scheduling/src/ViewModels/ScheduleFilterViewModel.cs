/*
 * Backs the schedule filter panel, where the user searches clinics and keeps a preferred clinic
 * list held in the shared scheduler state. Adding a clinic sends an AssignClinic message. Removing
 * one, after a confirmation prompt, sends a RemoveClinicAssignment message. Both go through the
 * message service, set IsClinicListLoading while they wait, and on success reload the user's
 * resources through State, so the list shows the result rather than a local edit. On failure an
 * error is shown, with text looked up by response code. The calendar display mode is pinned to
 * month view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Common.Messages;
using Brinotec.Modules.Scheduling.Models;
using Brinotec.Modules.Scheduling.Resources;
using Brinotec.Modules.Scheduling.Messages;

namespace Brinotec.Modules.Scheduling.ViewModels
{
    [Export]
    public partial class ScheduleFilterViewModel : ScheduleViewModelBase
    {
        private CalendarMode displayMode;
        private bool isClinicListLoading;
        private ObservableCollection<SchedulingResource> clinicSearchResults;

        /// <summary>
        /// Gets and sets the AddClinicMessage.
        /// </summary>
        public AssignClinic AddClinicMessage { get; set; }

        /// <summary>
        /// Gets and sets the RemoveClinicMessage.
        /// </summary>
        public RemoveClinicAssignment RemoveClinicMessage { get; set; }

        public ScheduleFilterViewModel()
        {
            // The results collection starts empty rather than null, so a bound list shows nothing
            // until a search fills it.
            ClinicSearchResults = new ObservableCollection<SchedulingResource>();
            ClinicSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnClinicSearch);
            ResourceSelectedCommand = new DelegateCommand<SchedulingResource>(OnResourceSelectedCommand);
            RemoveResourceCommand = new DelegateCommand<SchedulingResourceAccess>(OnRemoveResourceCommand);
            RemoveResourceConfirmationRequest = new InteractionRequest<Confirmation>();
        }

        /// <summary>
        /// Gets and sets the RemoveResourceConfirmationRequest.
        /// </summary>
        public InteractionRequest<Confirmation> RemoveResourceConfirmationRequest { get; set; }

        /// <summary>
        /// Gets and sets the DisplayMode.
        /// </summary>
        public CalendarMode DisplayMode
        {
            get { return displayMode; }
            set 
            {
                // Any value other than Month is replaced by Month, so setting Year still stores
                // Month; the change notification fires either way.
                this.displayMode = value == CalendarMode.Month ? value : CalendarMode.Month;
                RaisePropertyChanged(() => DisplayMode);
            }
        }

        public bool IsClinicListLoading
        {
            get { return isClinicListLoading; }
            set
            {
                isClinicListLoading = value;
                RaisePropertyChanged(() => IsClinicListLoading);
            }
        }

        public ICommand ClinicSearchCommand { get; set; }

        public ObservableCollection<SchedulingResource> ClinicSearchResults
        {
            get { return clinicSearchResults; }
            set
            {
                clinicSearchResults = value;
                RaisePropertyChanged(() => ClinicSearchResults);
            }
        }

        public ICommand ResourceSelectedCommand { get; set; }

        private void OnResourceSelectedCommand(SchedulingResource resource)
        {
            // Null is ignored. A clinic whose HospitalLocation ID already appears in
            // State.Resources is not sent again, so a duplicate add never produces a message.
            if (resource == null) return;
            //already added
            if (State.Resources.FirstOrDefault(x => x.Resource.HospitalLocation.ID == resource.HospitalLocation.ID) != null)
                return;
            // The message is kept in AddClinicMessage as well as sent, and it carries the current
            // user's Id with the clinic ID.
            AddClinicMessage = new AssignClinic
                                   {
                                       ClinicId = resource.HospitalLocation.ID,
                                       UserId = AppContext.CurrentUser.Id
                                   };
            var observable = MessageService.Execute(AddClinicMessage);
            // The flag is set before subscribing, so a response delivered during Subscribe can
            // still clear it afterwards rather than being overwritten.
            IsClinicListLoading = true;
            observable.Subscribe(x =>
                                     {
                                         IsClinicListLoading = false;
                                         // Only the first response is inspected. Its ResponseCode
                                         // is the key used to fetch the error text from
                                         // SchedulingErrorStrings.
                                         if (x[0].ResponseType == ResponseType.Success)
                                             State.LoadUserResources();
                                         else
                                         {
                                             var message = SchedulingErrorStrings.ResourceManager.GetString(x[0].ResponseCode);
                                             WorkspaceService.ShowError("Add User Preferred Resource", message);
                                         }
                                     });
        }

        public ICommand RemoveResourceCommand { get; set; }

        private void OnRemoveResourceCommand(SchedulingResourceAccess resource)
        {
            // Removal goes ahead only for an entry that Contains finds in State.Resources, which
            // relies on that element type's equality.
            if (resource == null || !State.Resources.Contains(resource))
                return;
            var conf = new Confirmation { Title = "Remove Clinic Warning", Content = "Are you sure you want to remove this clinic from your preferred clinic list?" };
            // The message is built and sent only inside the confirmation callback, and only when
            // the user confirmed. Cancelling leaves both the list and RemoveClinicMessage
            // unchanged.
            RemoveResourceConfirmationRequest.Raise(conf, c =>
            {
                if (!conf.Confirmed) return;
                // The server is told which clinic to drop by its HospitalLocation ID, the same key
                // used to detect duplicates when adding.
                RemoveClinicMessage = new RemoveClinicAssignment
                                          {
                                              ResourceId = resource.Resource.HospitalLocation.ID,
                                              UserId = AppContext.CurrentUser.Id
                                          };
                var observable = MessageService.Execute(RemoveClinicMessage);
                // As when adding, the flag is raised before subscribing, so the response handler's
                // reset to false comes last.
                IsClinicListLoading = true;
                observable.Subscribe(x =>
                {
                    IsClinicListLoading = false;
                    // Success reloads the list through State instead of removing the entry
                    // locally. A failure leaves the list as it was and shows the looked-up error.
                    if (x[0].ResponseType == ResponseType.Success)
                        State.LoadUserResources();
                    else
                    {
                        var message = SchedulingErrorStrings.ResourceManager.GetString(x[0].ResponseCode);
                        WorkspaceService.ShowError("Remove Clinic Error", message);
                    }
                });

            });
            
        }
    }
}
