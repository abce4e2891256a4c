/*
 * Edits the emergency contact of one patient. Initialize waits for the state list, the
 * relationship list and the patient's demographics, copies the stored contact onto the editable
 * properties and then starts dirty tracking. Two commands refill the fields from the patient's own
 * address or from the next of kin. The default command either closes the workspace when nothing
 * changed, or validates, maps the fields into a change message and sends it. Every property setter
 * raises change notification and then re-runs validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;
using Brinotec.Client.Infrastructure.Events;
using Microsoft.Practices.Prism.Regions;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF builds a new instance for each import, so open editors never
    /// share field values.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class EmergencyContactEditViewModel : PatientWorkspaceEditViewModel
    {
        List<ReferenceData> relationshipList;
        List<ReferenceData> stateList;

        public ChangeEmergencyContactForPatient ChangeMessage { get; set; }

        /// <summary>
        /// Set-only: a non-null value has its EmergencyContact mapped onto this view model's
        /// properties, and null is ignored.
        /// </summary>
        public PatientDemographics Demographics
        {
            set
            {
                if (value != null)
                {
                    Mapper.Map(value.EmergencyContact, this);
                }

            }
        }

        public EmergencyContactEditViewModel()
        {
            // The validator is set here, before any setter can call Validate.
            Validator = new EmergencyContactEditViewModelValidator();
            CopyNextOfKinCommand = new DelegateCommand(ExecuteCopyNextOfKinCommand);
            CopyAddressFromPatientCommand = new DelegateCommand(ExecuteCopyAddressFromPatientCommand);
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
        public ICommand CopyNextOfKinCommand { get; set; }

        /// <summary>
        /// Maps the patient's address onto the contact fields, trims ZipCode and clears WorkPhone.
        /// Each mapped property's setter runs Validate again.
        /// </summary>
        void ExecuteCopyAddressFromPatientCommand()
        {
            DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId).Subscribe(demo =>
            {

                Mapper.Map(demo.Address, this);
                // A mapped zip of "123456789" becomes "12345", "1234" stays "1234", and null or
                // empty becomes an empty string. Only this command trims; values typed in or
                // loaded by Initialize are left as they are.
                ZipCode = String.IsNullOrEmpty(ZipCode) ? String.Empty : (ZipCode.Length > 5 ? ZipCode.Substring(0, 5) : ZipCode);
                WorkPhone = String.Empty;
            });
        }
        void ExecuteCopyNextOfKinCommand()
        {
            // The profile is looked up under the key "PatientProfile" and typed as
            // PatientsProfile, unlike the demographics lookups.
            DataQueryService.GetDataItem<PatientsProfile>("PatientProfile", PatientId).Subscribe(prof =>
            {
                Mapper.Map(prof.NextOfKin, this);

            });
        }

        public override string ToString()
        {
            return "Emergency Contact";
        }

        /// <summary>
        /// IsBusy stays true until all three sources have produced a value.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            IsBusy = true;

            var demogData = DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId);

            // CombineLatest fires only once every source has emitted, and again whenever any
            // source emits later. A later emission therefore remaps the demographics and calls
            // BeginDirtyTracking again. The indexes in xlist follow the order of the sources:
            // state, relationship, demographics.
            Observable.CombineLatest<object>(Ref.State, Ref.Relationship, demogData).Subscribe(xlist =>
                                                                                           {
                                                                                               StateList = xlist[0] as List<ReferenceData>;
                                                                                               RelationshipList = xlist[1] as List<ReferenceData>;
                                                                                               // Mapping runs before BeginDirtyTracking, so the
                                                                                               // loaded values are already in place when tracking
                                                                                               // starts.
                                                                                               Demographics = xlist[2] as PatientDemographics;
                                                                                               IsBusy = false;
                                                                                               BeginDirtyTracking();
                                                                                           });
        }

        /// <summary>
        /// With no edits, the workspace is reset without sending anything. Both this early return
        /// and a failed validation skip DefaultCommandCompletedObserver.OnCompleted, which runs
        /// only inside the response handler.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            if (!Validate()) return;

            ChangeMessage = new ChangeEmergencyContactForPatient();
            // A new message is built on every save and kept in ChangeMessage. All of its fields
            // come from this view model's current properties.
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(ChangeMessage).Subscribe(res =>
                                                               {
                                                                   // Only the first response in the result is checked.
                                                                   if (res[0].ResponseType == ResponseType.Success)
                                                                   {
                                                                       // Other views are told the emergency contact changed
                                                                       // before the workspace is reset.
                                                                       EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.EmergencyContact));
                                                                       KeepAlive = false;
                                                                       PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                                                                   }
                                                                   else
                                                                       this.RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                                                                   DefaultCommandCompletedObserver.OnCompleted();
                                                               });

        }

        /// <summary>
        /// Each property below keeps the same order in its setter: store the value, raise change
        /// notification, then validate the whole view model.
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
        /// <summary>
        /// Holds the selected state's identifier; StateList supplies the choices.
        /// </summary>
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
        /// <summary>
        /// The setter accepts any length; the copy-address command shortens the value after
        /// mapping.
        /// </summary>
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
        /// <summary>
        /// Holds the selected relationship's identifier, chosen from RelationshipList.
        /// </summary>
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
        /// <summary>
        /// The copy-address command clears this field after mapping, so it never carries a value
        /// over from the patient's address.
        /// </summary>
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
