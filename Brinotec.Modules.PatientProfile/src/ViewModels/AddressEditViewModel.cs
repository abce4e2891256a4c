/*
 * Loads a patient's demographics together with the state and residence reference lists, maps the
 * address fields onto bindable properties, and sends a ChangePatientAddress message when the user
 * saves. Initialize fills the lists and properties once all three queries have answered, then
 * starts dirty tracking; every property setter raises change notification and revalidates.
 * ExecuteDefaultCommand closes the workspace unchanged when nothing is dirty, otherwise validates,
 * maps the properties into the message and, on success, publishes a profile-changed event and
 * resets the patient workspace. The community autocomplete searches through the data query service
 * into CommunitySearchResults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure.Commands;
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
    /// Edits the patient's mailing address, phones, present community, Rx residence and location
    /// of home.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AddressEditViewModel : PatientWorkspaceEditViewModel
    {
        /// <summary>
        /// Reference lists bound for the state and Rx residence choices; Initialize replaces them
        /// whole from the loaded data.
        /// </summary>
        private List<ReferenceData> stateList;
        private List<ReferenceData> patientResidenceList;
        private ObservableCollection<Community> communitySearchResults;

        /// <summary>
        /// MaxDateValue is read once at construction, so it does not move forward if the view stays
        /// open past midnight. CommunitySearchResults is created here so the search command and
        /// Initialize can fill it before any load finishes.
        /// </summary>
        public AddressEditViewModel()
        {
            Validator = new AddressEditViewModelValidator();
            MinDateValue = new DateTime(1870, 12, 31);
            MaxDateValue = DateTime.Today;
            CommunitySearchResults = new ObservableCollection<Community>();
            CommunitySearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnCommunitySearch);
        }

        /// <summary>
        /// Holds the last message built by ExecuteDefaultCommand; every save attempt that passes
        /// validation replaces it with a new instance.
        /// </summary>
        public ChangePatientAddress ChangeMessage { get; set; }

        /// <summary>
        /// Write-only; copies the patient's address onto this view model through the registered
        /// map, which reads every field through Address.
        /// </summary>
        public PatientDemographics Demographics
        {
            set
            {
                // A null value is ignored, so earlier field values stay in place. Mapping goes
                // through the public setters, so each mapped field raises change notification and
                // runs Validate once.
                if (value != null)
                {
                    Mapper.Map(value, this);
                }
            }
        }

        public DateTime MinDateValue { get; set; }

        public DateTime MaxDateValue { get; set; }

        public List<ReferenceData> StateList
        {
            get { return stateList; }
            set
            {
                stateList = value;
                RaisePropertyChanged(() => StateList);
            }
        }

        public List<ReferenceData> PatientResidenceList
        {
            get { return patientResidenceList; }
            set
            {
                patientResidenceList = value;
                RaisePropertyChanged(() => PatientResidenceList);
            }
        }

        public ObservableCollection<Community> CommunitySearchResults
        {
            get { return communitySearchResults; }
            set
            {
                communitySearchResults = value;
                RaisePropertyChanged(() => CommunitySearchResults);
            }
        }

        public ICommand CommunitySearchCommand { get; private set; }

        private void OnCommunitySearch(AutoCompleteSearchCommandArgs args)
        {
            // Found communities go into the same collection that Initialize seeds with the current
            // community.
            SearchResults.Fill(DataQueryService.GetDataItems<Community>("Community", "Search", args.SearchText), args, CommunitySearchResults);
        }

        public override string ToString()
        {
            // Also serves as the title of the error notification raised in ExecuteDefaultCommand.
            return "Address";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // Stays busy until all three sources below have answered.
            IsBusy = true;

            var demographics = DataQueryService.GetDataItem<PatientDemographics>("PatientDemographics", PatientId, false, 5);

            // The lists are set before the address so the mapped StateId and RxResidenceId find
            // their entries; dirty tracking starts after this first load.
            Observable.CombineLatest<object>(Ref.State, Ref.PatientResidence, demographics).Subscribe(xlist =>
            {
                // CombineLatest runs this body once every source has produced a value, and again
                // on any later value from any source. The as casts yield null on a type mismatch,
                // which the Demographics setter then ignores.
                StateList = xlist[0] as List<ReferenceData>;
                PatientResidenceList = xlist[1] as List<ReferenceData>;
                Demographics = xlist[2] as PatientDemographics;
                // Seeds the result list with the mapped community so it has an entry to show
                // before the user searches; a null community leaves the list as it was.
                if (CurrentCommunity != null)
                {
                    CommunitySearchResults.Clear();
                    CommunitySearchResults.Add(CurrentCommunity);
                }
                IsBusy = false;
                BeginDirtyTracking();
            });
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // Nothing changed: closes the view and resets the workspace without sending a message.
            if (!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }

            // Invalid input returns with the view still open and no message sent.
            if (!Validate()) return;

            ChangeMessage = new ChangePatientAddress();
            // Copies the edited fields into the message through the registered map.
            Mapper.Map(this, ChangeMessage);
            MessageService.Execute(new IMessage[] { ChangeMessage }).Subscribe(res =>
            {
                // Only one message is sent, so the first response is its answer.
                if (res[0].ResponseType == ResponseType.Success)
                {
                    // Tells other views that the demographics address changed before the workspace
                    // is reset.
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.DemographicsAddress));
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                }
                else
                {
                    // Looks up the response code in the module's error strings;
                    // ResourceManager.GetString returns null for an unknown code. The view stays
                    // open so the user can try again.
                    RaiseErrorNotification(ToString(), PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
                // Signals completion after either outcome of the send.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// Each property below follows one pattern: store the value, raise change notification,
        /// then revalidate the whole view model. The setter does not compare old and new values, so
        /// assigning the same value still notifies and validates.
        /// </summary>
        private string _MessageId;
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

        private string _StreetLine1;
        public string StreetLine1
        {
            get { return _StreetLine1; }
            set
            {
                _StreetLine1 = value;
                RaisePropertyChanged(() => StreetLine1);
                Validate();
            }
        }

        private string _StreetLine2;
        public string StreetLine2
        {
            get { return _StreetLine2; }
            set
            {
                _StreetLine2 = value;
                RaisePropertyChanged(() => StreetLine2);
                Validate();
            }
        }

        private string _StreetLine3;
        public string StreetLine3
        {
            get { return _StreetLine3; }
            set
            {
                _StreetLine3 = value;
                RaisePropertyChanged(() => StreetLine3);
                Validate();
            }
        }

        private string _City;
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

        private string _StateId;
        /// <summary>
        /// Holds the Id of an entry in StateList.
        /// </summary>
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

        private string _ZipCode;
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

        private string _NonUsPostalCode;
        public string NonUsPostalCode
        {
            get { return _NonUsPostalCode; }
            set
            {
                _NonUsPostalCode = value;
                RaisePropertyChanged(() => NonUsPostalCode);
                Validate();
            }
        }

        private string _ResidencePhone;
        public string ResidencePhone
        {
            get { return _ResidencePhone; }
            set
            {
                _ResidencePhone = value;
                RaisePropertyChanged(() => ResidencePhone);
                Validate();
            }
        }

        private string _WorkPhone;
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

        private string _OtherPhone;
        public string OtherPhone
        {
            get { return _OtherPhone; }
            set
            {
                _OtherPhone = value;
                RaisePropertyChanged(() => OtherPhone);
                Validate();
            }
        }

        private Community _CurrentCommunity;
        /// <summary>
        /// Set separately from CurrentCommunityId; neither setter updates the other.
        /// </summary>
        public Community CurrentCommunity
        {
            get { return _CurrentCommunity; }
            set
            {
                _CurrentCommunity = value;
                RaisePropertyChanged(() => CurrentCommunity);
                Validate();
            }
        }

        private DateTime _CommunityJoiningDate;
        /// <summary>
        /// A non-nullable DateTime, so it holds DateTime.MinValue until a value is mapped or
        /// entered.
        /// </summary>
        public DateTime CommunityJoiningDate
        {
            get { return _CommunityJoiningDate; }
            set
            {
                _CommunityJoiningDate = value;
                RaisePropertyChanged(() => CommunityJoiningDate);
                Validate();
            }
        }

        private string _CurrentCommunityId;
        public string CurrentCommunityId
        {
            get { return _CurrentCommunityId; }
            set
            {
                _CurrentCommunityId = value;
                RaisePropertyChanged(() => CurrentCommunityId);
                Validate();
            }
        }

        private string _RxResidenceId;
        /// <summary>
        /// Holds the Id of an entry in PatientResidenceList.
        /// </summary>
        public string RxResidenceId
        {
            get { return _RxResidenceId; }
            set
            {
                _RxResidenceId = value;
                RaisePropertyChanged(() => RxResidenceId);
                Validate();
            }
        }

        private string _LocationOfHome;
        /// <summary>
        /// Plain stored text here, unlike PatientDemographics.LocationOfHome, which builds its text
        /// from LocationOfHomeView when none is set.
        /// </summary>
        public string LocationOfHome
        {
            get { return _LocationOfHome; }
            set
            {
                _LocationOfHome = value;
                RaisePropertyChanged(() => LocationOfHome);
                Validate();
            }
        }
    }
}
