/*
 * Backs a popup for adding or changing an insurer record: editable fields bound to the view,
 * reference lists for its drop-downs, and save and cancel commands. Initialize must run first: it
 * marks the popup busy, fills the lists from six combined reference-data streams, and only when
 * that combined stream completes clears busy, starts dirty tracking and requests default focus.
 * The default command builds an add or change message from the current field values and sends it
 * through the message service. It closes the popup on success and shows an error otherwise, while
 * cancel asks for confirmation only when edits exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for every import, so each opened popup keeps its
    /// own field values and dirty state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InsurancePopupEditViewModel : PopupValidatingViewModel
    {

        #region Private Fields

        /// <summary>
        /// Backing fields for the drop-down sources; Initialize replaces each list wholesale rather
        /// than adding to it.
        /// </summary>
        private List<ReferenceData> insurerStatusList;
        private List<ReferenceData> stateList;
        private List<ReferenceData> insurerTypeList;
        /// <summary>
        /// Unlike the other lists, this one is not assigned in the constructor, so it stays null
        /// until the reference-data subscription sets it.
        /// </summary>
        private List<ReferenceData> typeOfInsurerList;
        private List<ReferenceData> insurerScreenDisplayList;
        private List<ReferenceData> rxStatusList;
        /// <summary>
        /// Null or empty means the record is new and saving sends AddInsurance; any other value
        /// sends ChangeInsurance.
        /// </summary>
        private string insuranceId;
        private string longName;
        private string name;
        private string phone;
        private string street;
        private string city;
        private string stateId;
        private string zip;
        private string contactPerson;
        private string billingOffice;
        private string billingStreet;
        private string billingCity;
        private string billingStateId;
        private string billingZip;
        private string statusId;
        private string screenDisplayId;
        /// <summary>
        /// Overwritten at save time from the entry in InsurerTypeList whose Code matches
        /// typeOfInsurerId, so a value set earlier does not survive a save.
        /// </summary>
        private string insurerTypeId;
        /// <summary>
        /// Holds a reference-data Code, not an Id; ExecuteDefaultCommand matches it against
        /// InsurerTypeList codes.
        /// </summary>
        private string typeOfInsurerId;
        /// <summary>
        /// These four fields hold one of the strings "YES", "NO" or "NOT ENTERED" offered by the
        /// matching choice lists.
        /// </summary>
        private string medicaidCoverageRequired;
        private string medicaidRateCodeRequired;
        private string planNameRequired;
        private string networkProvider;
        private string rxStatusId;

        #endregion // Private Fields

        #region Constructor

        public InsurancePopupEditViewModel()
        {
            // The validator is assigned before any setter can call Validate.
            Validator = new InsuranceMaintenanceItemEditViewModelValidator();
            InsurerStatusList = new List<ReferenceData>();
            StateList = new List<ReferenceData>();
            InsurerTypeList = new List<ReferenceData>();
            InsurerScreenDisplayList = new List<ReferenceData>();
            RxStatusList = new List<ReferenceData>();
        }

        #endregion // Constructor

        #region Public Properties

        /// <summary>
        /// Replacing the list raises the change notification so bound controls reload; adding to or
        /// removing from the same List instance raises none.
        /// </summary>
        public List<ReferenceData> InsurerStatusList
        {
            get { return insurerStatusList; }
            set
            {
                insurerStatusList = value;
                RaisePropertyChanged(() => InsurerStatusList);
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

        public List<ReferenceData> InsurerTypeList
        {
            get { return insurerTypeList; }
            set
            {
                insurerTypeList = value; 
                RaisePropertyChanged(() => InsurerTypeList);
            }
        }

        public List<ReferenceData> TypeOfInsurerList
        {
            get { return typeOfInsurerList; }
            set
            {
                typeOfInsurerList = value; 
                RaisePropertyChanged(() => TypeOfInsurerList);
            }
        }

        public List<ReferenceData> InsurerScreenDisplayList
        {
            get { return insurerScreenDisplayList; }
            set
            {
                insurerScreenDisplayList = value; 
                RaisePropertyChanged(() => InsurerScreenDisplayList);
            }
        }

        public List<ReferenceData> RxStatusList
        {
            get { return rxStatusList; }
            set 
            {
                rxStatusList = value; 
                RaisePropertyChanged(() => RxStatusList);
            }
        }

        /// <summary>
        /// Each getter returns a new list holding the same three choices, so every read yields a
        /// separate instance.
        /// </summary>
        public List<string> PlanNameRequiredList { get { return new List<string>() { "YES", "NO", "NOT ENTERED" }; } }
        public List<string> NetworkProviderList { get { return new List<string>() { "YES", "NO", "NOT ENTERED" }; } }
        public List<string> MedicaidRateCodeRequiredList { get { return new List<string>() { "YES", "NO", "NOT ENTERED" }; } }
        public List<string> MedicaidCoverageRequiredList { get { return new List<string>() { "YES", "NO", "NOT ENTERED" }; } }

        /// <summary>
        /// The caption is fixed and does not switch between adding and changing an insurer.
        /// </summary>
        public string Title { get { return "Add Insurer"; } }

        /// <summary>
        /// This is the only field setter that does not call Validate, because the identifier is not
        /// user-edited content.
        /// </summary>
        public string InsuranceId
        {
            get { return insuranceId;}
            set
            {
                insuranceId = value;
                RaisePropertyChanged(() => InsuranceId);
            }
        }

        public string LongName 
        {
            get { return longName;}
            set
            {
                longName = value;
                RaisePropertyChanged(() => LongName);
                // Validating after each change keeps the error display current as the user types;
                // every other field setter below follows the same pattern.
                Validate();
            }
        }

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

        public string Street
        {
            get { return street; }
            set
            {
                street = value; 
                RaisePropertyChanged(() => Street);
                Validate();
            }
        }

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

        public string ContactPerson
        {
            get { return contactPerson; }
            set
            {
                contactPerson = value; 
                RaisePropertyChanged(() => ContactPerson);
                Validate();
            }
        }

        public string BillingOffice
        {
            get { return billingOffice; }
            set
            {
                billingOffice = value; 
                RaisePropertyChanged(() => BillingOffice);
                Validate();
            }
        }

        public string BillingStreet
        {
            get { return billingStreet; }
            set
            {
                billingStreet = value; 
                RaisePropertyChanged(() => BillingStreet);
                Validate();
            }
        }

        public string BillingCity
        {
            get { return billingCity; }
            set
            {
                billingCity = value; 
                RaisePropertyChanged(() => BillingCity);
                Validate();
            }
        }

        public string BillingStateId
        {
            get { return billingStateId; }
            set
            {
                billingStateId = value; 
                RaisePropertyChanged(() => BillingStateId);
                Validate();
            }
        }

        public string BillingZip
        {
            get { return billingZip; }
            set
            {
                billingZip = value; 
                RaisePropertyChanged(() => BillingZip);
                Validate();
            }
        }

        public string StatusId
        {
            get { return statusId; }
            set
            {
                statusId = value; 
                RaisePropertyChanged(() => StatusId);
                Validate();
            }
        }

        public string ScreenDisplayId
        {
            get { return screenDisplayId; }
            set
            {
                screenDisplayId = value; 
                RaisePropertyChanged(() => ScreenDisplayId);
                Validate();
            }
        }

        public string InsurerTypeId
        {
            get { return insurerTypeId; }
            set
            {
                insurerTypeId = value; 
                RaisePropertyChanged(() => InsurerTypeId);
                Validate();
            }
        }

        public string TypeOfInsurerId
        {
            get { return typeOfInsurerId; }
            set
            {
                typeOfInsurerId = value; 
                RaisePropertyChanged(() => TypeOfInsurerId);
                Validate();
            }
        }

        public string MedicaidCoverageRequired
        {
            get { return medicaidCoverageRequired; }
            set
            {
                medicaidCoverageRequired = value; 
                RaisePropertyChanged(() => MedicaidCoverageRequired);
                Validate();
            }
        }

        public string MedicaidRateCodeRequired
        {
            get { return medicaidRateCodeRequired; }
            set
            {
                medicaidRateCodeRequired = value; 
                RaisePropertyChanged(() => MedicaidRateCodeRequired);
                Validate();
            }
        }

        public string PlanNameRequired
        {
            get { return planNameRequired; }
            set
            {
                planNameRequired = value; 
                RaisePropertyChanged(() => PlanNameRequired);
                Validate();
            }
        }

        public string NetworkProvider
        {
            get { return networkProvider; }
            set
            {
                networkProvider = value; 
                RaisePropertyChanged(() => NetworkProvider);
                Validate();
            }
        }

        public string RxStatusId
        {
            get { return rxStatusId; }
            set
            {
                rxStatusId = value; 
                RaisePropertyChanged(() => RxStatusId);
                Validate();
            }
        }


        #endregion

        #region Public Method / Override

        /// <summary>
        /// ExecuteDefaultCommand uses this text as the caption of the error dialog.
        /// </summary>
        public override string ToString()
        {
            return "Edit / Update Insurance";
        }

        #endregion // Public Methods

        #region ViewModel Methods

        /// <summary>
        /// Busy stays true until the combined reference stream completes, so the popup shows as
        /// loading while the lists arrive.
        /// </summary>
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            IsBusy = true;

            // An optional first argument seeds Name; because Name's setter validates, the form
            // shows its validation state straight away.
            if (args != null && args.Length > 0)
            {
                Name = args[0].ToString();
            }

            // CombineLatest emits an array with one slot per source in argument order, so slot 0
            // is State, slot 1 InsuranceStatus, slot 2 TypeOfInsurer, slot 3
            // InsuranceScreenDisplay, slot 4 RxBillingStatus and slot 5 InsuranceType. It emits
            // only after each source has produced a value, and again on any later value.
            var commonValuesListUpdateObserver = Observable
                    .CombineLatest<object>(Ref.State, Ref.InsuranceStatus, Ref.TypeOfInsurer,
                                  Ref.InsuranceScreenDisplay, Ref.RxBillingStatus, Ref.InsuranceType)
                                  .Subscribe(xlist =>
                                  {
                                      // The "as" cast yields null when a slot is not a List of
                                      // ReferenceData, leaving that drop-down empty rather than
                                      // throwing.
                                      StateList = xlist[0] as List<ReferenceData>;

                                      InsurerStatusList = xlist[1] as List<ReferenceData>; 
                                      // The null check covers a failed cast before filtering.
                                      if (InsurerStatusList != null)
                                      {
                                          // Only entries with Id "0", "1" or "4" are kept; for
                                          // example, a list with Ids 0 through 5 becomes three
                                          // entries, and assigning the filtered list raises the
                                          // change notification again.
                                          InsurerStatusList =
                                              InsurerStatusList.Where(x => x.Id == "0" || x.Id == "1" || x.Id == "4")
                                                               .ToList();
                                      }
                                      TypeOfInsurerList = xlist[2] as List<ReferenceData>;
                                      InsurerScreenDisplayList = xlist[3] as List<ReferenceData>;
                                      RxStatusList = xlist[4] as List<ReferenceData>;
                                      InsurerTypeList = xlist[5] as List<ReferenceData>;

                                  }, () =>
                                  {
                                      // The completion handler runs once the combined stream
                                      // completes, after the lists are set, so dirty tracking
                                      // starts only then and ignores the loading assignments.
                                      IsBusy = false;
                                      // Now enable dirty tracking only
                                      BeginDirtyTracking();
                                      SetDefaultFocus = true;
                                  });

        }

        /// <summary>
        /// Saves the popup's values, or closes it unchanged when nothing was edited.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no edits there is nothing to send, so the popup closes without contacting the
            // message service.
            if (!IsDirty)
            {
                PopupUseCaseService.CloseChildUseCase(this);
                return;
            }

            // Validation failure leaves the popup open with its errors displayed.
            if(!this.Validate())
                return;

            // Patch the InsuranceType based on the code
            ReferenceData insurerType = InsurerTypeList.FirstOrDefault(x => x.Code == TypeOfInsurerId);
            // Example: if TypeOfInsurerId is "C" and an InsurerTypeList entry has Code "C" and Id
            // "7", InsurerTypeId becomes "7". With no matching code it becomes null, and the
            // setter validates again.
            InsurerTypeId = insurerType != null ? insurerType.Id : null;

            List<IMessage> messages = new List<IMessage>();
            // The same mapping feeds both message types, and only the presence of InsuranceId
            // decides which one is sent.
            if (string.IsNullOrEmpty(InsuranceId))
            {
                var message = new AddInsurance();
                // AutoMapper copies the view model's values onto the message by its configured map
                // for this pair of types.
                Mapper.Map(this, message);
                messages.Add(message);
            }
            else
            {
                var message = new ChangeInsurance();
                Mapper.Map(this, message);
                messages.Add(message);
            }

            if (messages.Count == 0) return;
            
            // Only the first response is read, which lines up with the single message placed in
            // the batch.
            MessageService.Execute(messages.ToArray())
                          .Subscribe(x =>
                                         {
                                             if (x[0].ResponseType == ResponseType.Success)
                                             {
                                                 // The event tells other listeners that a maintenance
                                                 // item changed, and is published before the popup
                                                 // closes.
                                                 EventAggregator.Publish(new TableMaintenanceItemChangedEvent());
                                                 PopupUseCaseService.CloseChildUseCase(this);
                                             }
                                             else
                                             {
                                                 // The response code serves as the resource key for
                                                 // the error text; ResourceManager.GetString returns
                                                 // null when no string exists for that key.
                                                 WorkspaceService.ShowError(ToString(), 
                                                     PatientInsuranceErrorStrings.ResourceManager.GetString(x[0].ResponseCode));
                                             }

                                             // The completed signal fires after both success and
                                             // failure, so callers waiting on the command finish
                                             // either way.
                                             DefaultCommandCompletedObserver.OnCompleted();
                                         });
        }

        /// <summary>
        /// Closes directly when nothing was edited, otherwise closes only after the user confirms
        /// discarding changes.
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            if (IsDirty)
            {
                // The confirmation is asynchronous; the callback closes the popup only if the user
                // confirms, and a refusal leaves it open with edits intact.
                ConfirmationRequest.Raise(ConfirmationItem, conf =>
                {
                    if (conf.Confirmed)
                        PopupUseCaseService.CloseChildUseCase(this);                   
                });
                return;
            }

            PopupUseCaseService.CloseChildUseCase(this);
        }

        #endregion // Methods
    }
}
