/*
 * Adds or edits an employer record in table maintenance, reached by region navigation. Initialize
 * reads EmployerId from the navigation parameters. With an id, it waits for both the employer
 * record and the state reference list and maps the employer onto its properties; without one, it
 * loads only the states. Busy state, dirty tracking and focus are set in the completion callbacks,
 * after the data has arrived. The default command maps the view model onto an add or change
 * message depending on whether EmployerId is empty, sends it, and on success publishes a change
 * event and navigates back; on failure it raises a localized error notification.
 */
using AutoMapper;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    
    public sealed class EmployerMaintenanceItemEditViewModel : TableMaintenanceItemEditViewModel
    {
        #region Constructor
        public EmployerMaintenanceItemEditViewModel()
        {
            // Every setter that calls Validate() depends on this validator, so it is assigned
            // before any property is written.
            Validator = new EmployerMaintenanceItemEditViewModelValidator();
            // Starts as an empty list so the add path can append states to it.
            StateList = new List<ReferenceData>();
        }
        #endregion

        #region StateList

        private List<ReferenceData> stateList;
        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        #endregion

        #region Employer

        public Employer Employer
        {
            // A null value is ignored; otherwise AutoMapper copies the employer through the
            // setters below, and each of them revalidates.
            set
            {
                if (value != null)
                    Mapper.Map(value, this);
            }
        }

        #endregion

        #region EmployerId

        private string employerId;
        public string EmployerId
        {
            get { return employerId; }
            set
            {
                employerId = value;
                RaisePropertyChanged(() => EmployerId);
                // EmployerId also decides between add and change in ExecuteDefaultCommand, so a
                // value mapped in here switches the save to ChangeEmployer.
                Validate();
            }
        }

        #endregion

        #region Name

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
                Validate();
            }
        }

        #endregion

        #region Abbreviation

        private string abbreviation;
        public string Abbreviation
        {
            get { return abbreviation; }
            set
            {
                abbreviation = value;
                RaisePropertyChanged(() => Abbreviation);
                Validate();
            }
        }

        #endregion

        #region StreetAddress

        private string streetAddress;
        public string StreetAddress
        {
            get { return streetAddress; }
            set
            {
                streetAddress = value;
                RaisePropertyChanged(() => StreetAddress);
                Validate();
            }
        }

        #endregion

        #region StreetAddressLine2

        private string streetAddressLine2;
        public string StreetAddressLine2
        {
            get { return streetAddressLine2; }
            set
            {
                streetAddressLine2 = value;
                RaisePropertyChanged(() => StreetAddressLine2);
                Validate();
            }
        }

        #endregion

        #region City

        private string city;
        public string City
        {
            get { return city; }
            set
            {
                city = value;
                RaisePropertyChanged(() => City);

                Validate();
            }
        }

        #endregion

        #region StateId

        private string stateId;
        public string StateId
        {
            get { return stateId; }
            set
            {
                stateId = value;
                RaisePropertyChanged(() => StateId);

                Validate();
            }
        }

        #endregion

        #region Zip

        private string zip;
        public string Zip
        {
            get { return zip; }
            set
            {
                zip = value;
                RaisePropertyChanged(() => Zip);

                Validate();
            }
        }

        #endregion

        #region Phone

        private string phone;
        public string Phone
        {
            get { return phone; }
            set
            {
                phone = value;
                RaisePropertyChanged(() => Phone);
                Validate();
            }
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            return "Employer";
        }

        #endregion

        #region Initialize

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // The busy flag stays on until the load observables complete; it is cleared only in
            // the completion callbacks.
            IsBusy = true;

            // An empty or absent id selects add mode in the branch below.
            EmployerId = navigationContext.Parameters["EmployerId"];
            
            if (!string.IsNullOrEmpty(EmployerId))
            {
                var employer = DataQueryService.GetDataItem<Employer>("Employer", EmployerId, true, 5);

                // CombineLatest emits an array in source order once both sources have produced a
                // value, so index 0 is the employer and index 1 is the states; it completes only
                // after both sources complete.
                Observable.CombineLatest(
                    new IObservable<object>[] { 
                        employer,
                        Ref.State
                    })
                    .Subscribe(
               xlist =>
               {
                   // The as casts yield null for an unexpected type, and the Employer setter
                   // ignores null.
                   Employer = xlist[0] as Employer;
                   StateList = xlist[1] as List<ReferenceData>;
               },
               () =>
               {
                   IsBusy = false;
                   // Dirty tracking starts after the loaded values are mapped, so loaded data does
                   // not count as an edit.
                   this.BeginDirtyTracking();
                   SetDefaultFocus = true;
                   SetSecondaryFocus = true;
               });
            }
            else
            {
                // Add mode needs only the states, which are appended to the current list and
                // assigned back as a new list so the property change is raised.
                Ref.State.Subscribe(x => StateList = StateList.Concat(x).ToList(),
               () =>
               {
                   // Add mode gets the same completion steps as edit mode, so tracking and focus
                   // also wait for the state list.
                   IsBusy = false;
                   this.BeginDirtyTracking();
                   SetDefaultFocus = true;
                   SetSecondaryFocus = true;
               });
            }
        }

        #endregion

        #region ExecuteDefaultCommand

        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                // Setting KeepAlive to false before GoBack lets the region drop this view instead
                // of keeping it for reuse.
                KeepAlive = false;
                GoBack();

                return;
            }

            if (!Validate())
                return;

            var messages = new List<IMessage>();

            // An empty id means the employer is new, so an AddEmployer message is built; otherwise
            // a ChangeEmployer message carries the id.
            if (string.IsNullOrEmpty(EmployerId))
            {
                var addEmployer = new AddEmployer();
                // AutoMapper copies the matching properties of this view model onto the message.
                Mapper.Map(this, addEmployer);

                messages.Add(addEmployer);
            }
            else
            {
                var updateEmployer = new ChangeEmployer();
                Mapper.Map(this, updateEmployer);

                messages.Add(updateEmployer);
            }

            if (messages.Count == 0)
                return;

            MessageService.Execute(messages.ToArray())
                .Subscribe(x =>
                {
                    // Only the first response is read, which matches the single message sent.
                    if (x[0].ResponseType == ResponseType.Success)
                    {
                        EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                        KeepAlive = false;
                        GoBack();
                    }
                    else
                    {
                        var respCode = x[0].ResponseCode;
                        // The response code is the key for looking up the error text in the
                        // module's error resources.
                        RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(respCode));
                    }

                    // Completion is signalled in both branches so the default command can finish
                    // whether the save succeeded or failed.
                    DefaultCommandCompletedObserver.OnCompleted();
                });

        }

        #endregion
    }
}
