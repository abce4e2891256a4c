/*
 * Edits the next of kin by mirroring its fields as properties, and each property notifies and
 * revalidates whenever it is set. Initialize waits for the state list, the relationship list and
 * the patient profile. It then fills the lists, maps the profile's next of kin onto the
 * properties, and only after that starts dirty tracking. Two commands overwrite the fields from
 * the patient's own demographics, taking either the address or the emergency contact. The default
 * command closes without sending when nothing changed; otherwise it validates, maps the properties
 * into a ChangeNextOfKin message, sends it, and on success announces the change and closes the
 * workspace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// Edits the patient's next of kin, in the same way as the emergency contact editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class NextOfKinEditViewModel : PatientWorkspaceEditViewModel
    {
        List<ReferenceData> relationshipList;
        List<ReferenceData> stateList;

        /// <summary>
        /// Created anew on each save that passes the dirty and validation checks, so it holds the
        /// last message sent.
        /// </summary>
        public ChangeNextOfKin ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; copies the profile's next of kin onto this view model. A null value is
        /// ignored.
        /// </summary>
        public PatientsProfile Demographics
        {
            set
            {
                if (value != null)
                {
                    // AutoMapper writes through the property setters, so each mapped field raises
                    // change notification and runs Validate.
                    Mapper.Map(value.NextOfKin, this);
                }
            }
        }

        /// <summary>
        /// Both copy commands are built without a can-execute check, so they are always enabled.
        /// </summary>
        public NextOfKinEditViewModel()
        {
            Validator = new NextOfKinEditViewModelValidator();
            CopyAddressFromPatientCommand = new DelegateCommand(ExecuteCopyAddressFromPatientCommand);
            CopyEmergencyContactCommand = new DelegateCommand(ExecuteCopyEmergencyContactCommand);
        }

        public List<ReferenceData> RelationshipList
        {
            get { return relationshipList; }
            set
            {
                relationshipList = value;
                RaisePropertyChanged(() => RelationshipList);
            }
        }
        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        public ICommand CopyAddressFromPatientCommand { get; set; }
        public ICommand CopyEmergencyContactCommand { get; set; }

        /// <summary>
        /// The fields change only when the query yields, not when the command returns, and any
        /// values already typed are overwritten.
        /// </summary>
        void ExecuteCopyAddressFromPatientCommand()
        {
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId).Subscribe(demo =>
            {
                // After this map the zip code is cut: 123456789 becomes 12345, 1234 stays 1234,
                // and null becomes an empty string.
                Mapper.Map(demo.Address, this);
                // The next of kin keeps a five digit zip code and no work phone of the patient.
                ZipCode = String.IsNullOrEmpty(ZipCode) ? String.Empty : (ZipCode.Length > 5 ? ZipCode.Substring(0, 5) : ZipCode);
                WorkPhone = String.Empty;
            });
        }

        /// <summary>
        /// Copies everything the mapping knows from the emergency contact, without the zip code and
        /// work phone trimming that the address copy does.
        /// </summary>
        void ExecuteCopyEmergencyContactCommand()
        {
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId).Subscribe(demo =>
            {
                Mapper.Map(demo.EmergencyContact, this);
            });
        }

        public override string ToString()
        {
            return "Next of Kin";
        }

        /// <summary>
        /// IsBusy stays true until each of the three sources has produced a value, because
        /// CombineLatest emits only then. Any later value from one of them runs the handler again,
        /// remapping the profile and calling BeginDirtyTracking once more.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;

            var profile = DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId);

            // The lists are set before the profile so the mapped StateId and RelationShipId find
            // their entries; dirty tracking starts after this first load.
            Observable.CombineLatest<object>(Ref.State, Ref.Relationship, profile).Subscribe(xlist =>
            {
                // The list positions follow the argument order: state, relationship, then profile.
                // An item of another type becomes null through the as cast, and the Demographics
                // setter ignores a null profile.
                StateList = xlist[0] as List<ReferenceData>;
                RelationshipList = xlist[1] as List<ReferenceData>;
                Demographics = xlist[2] as PatientsProfile;
                IsBusy = false;
                BeginDirtyTracking();
            });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits the screen closes without sending anything. Neither this return nor
            // the failed validation below calls DefaultCommandCompletedObserver.OnCompleted; only
            // the server reply does.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            if (!Validate()) return;

            ChangeMessage = new ChangeNextOfKin();
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(ChangeMessage).Subscribe(res =>
            {
                // Only the first response is checked. On failure, its ResponseCode is the key into
                // the error resources, and the editor stays open with the user's values.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // FamilyViewModel reloads its data on a NextOfKin change, so the profile shows
                    // the saved values.
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.NextOfKin));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                    this.RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                // Runs for both outcomes, so whoever waits on the default command learns that the
                // save attempt ended.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// Every property below follows one pattern: store the value, raise change notification,
        /// then run Validate. As a result, validation follows each edit and each mapped value
        /// alike.
        /// </summary>
        string _MessageId;
        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }
        string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
                Validate();
            }
        }
        string _StreetAddressLine1;
        public string StreetAddressLine1
        {

            get { return _StreetAddressLine1; }
            set
            {
                _StreetAddressLine1 = value;
                RaisePropertyChanged(() => StreetAddressLine1);
                Validate();
            }
        }
        string _StreetAddressLine2;
        public string StreetAddressLine2
        {
            get { return _StreetAddressLine2; }
            set
            {
                _StreetAddressLine2 = value;
                RaisePropertyChanged(() => StreetAddressLine2);
                Validate();
            }
        }
        string _StreetAddressLine3;
        public string StreetAddressLine3
        {
            get { return _StreetAddressLine3; }
            set
            {
                _StreetAddressLine3 = value;
                RaisePropertyChanged(() => StreetAddressLine3);
                Validate();
            }
        }
        string _City;
        public string City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
                Validate();
            }
        }
        string _StateId;
        public string StateId
        {
            get { return _StateId; }
            set
            {

                _StateId = value;
                RaisePropertyChanged(() => StateId);
                Validate();
            }
        }
        string _ZipCode;
        public string ZipCode
        {
            get { return _ZipCode; }
            set
            {
                _ZipCode = value;
                RaisePropertyChanged(() => ZipCode);
                Validate();
            }
        }
        string _RelationShipId;
        public string RelationShipId
        {
            get { return _RelationShipId; }
            set
            {

                _RelationShipId = value;
                RaisePropertyChanged(() => RelationShipId);
                Validate();
            }
        }
        string _PhoneNumber;
        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set
            {
                _PhoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
                Validate();
            }
        }
        string _WorkPhone;
        public string WorkPhone
        {
            get { return _WorkPhone; }
            set
            {
                _WorkPhone = value;
                RaisePropertyChanged(() => WorkPhone);
                Validate();
            }
        }
    }
}
