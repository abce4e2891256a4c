/*
 * Backs a form that either creates a new insurer record or edits an existing one. Initialize reads
 * an InsuranceId from the navigation parameters. If one is present it loads that insurer together
 * with the reference lists; otherwise it loads only the lists. In both cases busy state ends and
 * dirty tracking starts once every source completes. Most field properties raise change
 * notification and revalidate on every set, and the chosen insurer type decides whether screen
 * display may be edited. Saving sends an add message when InsuranceId is empty and a change
 * message otherwise, both filled from this object through AutoMapper, then goes back on success or
 * shows an error looked up from resources.
 */
using AutoMapper;

using FluentValidation;

using Microsoft.Practices.Prism.Regions;

using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Resources;
using Brinotec.Modules.PatientInsurance.Validators;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    /// <summary>
    /// The NonShared creation policy makes MEF build a fresh instance for each import, so one edit
    /// session's field values are never carried into another.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InsuranceMaintenanceItemEditViewModel : EditViewModel
    {
        /// <summary>
        /// These reference lists are the choice sources for the form. Initialize replaces each one
        /// as a whole rather than changing it in place, so every replacement goes through a setter
        /// and raises its own change notification.
        /// </summary>
        private List<ReferenceData> insurerStatusList;   
        private List<ReferenceData> stateList;           
        private List<ReferenceData> insurerTypeList;   
        /// <summary>
        /// Unlike the other lists, this one is not created in the constructor, so TypeOfInsurerList
        /// stays null until the reference query delivers it.
        /// </summary>
        private List<ReferenceData> typeOfInsurerList;   
        private List<ReferenceData> insurerScreenDisplayList; 
        private List<ReferenceData> rxStatusList; 

        /// <summary>
        /// A null or empty insuranceId marks a new record, and both Initialize and
        /// ExecuteDefaultCommand branch on it.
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
                    private string insurerTypeId;             
            private string medicaidCoverageRequired;             
                            private string medicaidRateCodeRequired;                  

        private string planNameRequired;
        private string networkProvider;

               private string rxStatusId;                 
                    /// <summary>
                    /// Only the InsurerTypeId setter and the property's own setter assign this
                    /// flag.
                    /// </summary>
                    private bool canEditScreenDisplay;


        /// <summary>
        /// The empty lists let the InsurerTypeId setter run its FirstOrDefault lookup before any
        /// data arrives. Calling FirstOrDefault on a null list would throw ArgumentNullException.
        /// The validator assigned here is the one Validate consults on every property change.
        /// </summary>
        public InsuranceMaintenanceItemEditViewModel()
        {
            Validator = new InsuranceMaintenanceItemEditViewModelValidator();

            InsurerStatusList = new List<ReferenceData>();
            StateList = new List<ReferenceData>();
            InsurerTypeList = new List<ReferenceData>();
            InsurerScreenDisplayList = new List<ReferenceData>();
            RxStatusList = new List<ReferenceData>();
        }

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
        /// This returns the same three fixed options on every read. Each read builds a new list, so
        /// a caller that changes the returned list does not affect later reads.
        /// </summary>
        public List<string> PlanNameRequiredList
        {
            get
            {
                return new List<string>
                { 
                    "YES", 
                    "NO", 
                    "NOT ENTERED" 
                };
            }
        }
        public List<string> NetworkProviderList
        {
            get
            {
                return new List<string>
                {
                    "YES", 
                    "NO", 
                    "NOT ENTERED" 
                };
            }
        }
        public List<string> MedicaidRateCodeRequiredList
        {
            get
            {
                return new List<string>
                { 
                    "YES", 
                    "NO", 
                    "NOT ENTERED" 
                };
            }
        }
        public List<string> MedicaidCoverageRequiredList
        {
            get
            {
                return new List<string>
                { 
                    "YES", 
                    "NO", 
                    "NOT ENTERED" 
                };
            }
        }

                        /// <summary>
                        /// Unlike the field properties below, this setter does not call Validate.
                        /// The value comes from navigation or from mapping, not from editing.
                        /// </summary>
                        public string InsuranceId
        {
            get { return insuranceId; }
            set
            {
                insuranceId = value;
                RaisePropertyChanged(() => InsuranceId);
            }
        }


        /// <summary>
        /// Each field setter follows the same order: store the value, notify, then Validate, so the
        /// validation state is recomputed after every change.
        /// </summary>
        public string LongName
        {
            get { return longName; }
            set
            {
                longName = value;

                RaisePropertyChanged(() => LongName);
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

                // Only a type whose Code is "K" allows screen display editing; any other listed
                // type turns it off and keeps the value. The lookup needs InsurerTypeList, which
                // is empty until its query arrives.
                if (value != null)
                {
                    var insurerTypeOK = InsurerTypeList
                        .FirstOrDefault(x => x.Id == value);

                    // When the id is not found, for example while InsurerTypeList is still empty,
                    // CanEditScreenDisplay keeps whatever value it had before.
                    if (insurerTypeOK != null)
                    {
                        if (insurerTypeOK.Code == "K")
                        {
                            CanEditScreenDisplay = true;
                        }
                        else
                        {
                            CanEditScreenDisplay = false;
                        }
                    }
                }
                else
                {
                    // Clearing ScreenDisplayId goes through its own setter, which notifies and
                    // validates before InsurerTypeId raises its own notification.
                    CanEditScreenDisplay = false;
                    ScreenDisplayId = null;
                }


                RaisePropertyChanged(() => InsurerTypeId);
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

                                /// <summary>
                                /// This is a UI flag only, so changing it triggers no validation.
                                /// </summary>
                                public bool CanEditScreenDisplay
        {
            get { return canEditScreenDisplay; }
            set
            {
                canEditScreenDisplay = value;

                RaisePropertyChanged(() => CanEditScreenDisplay);
            }
        }


        /// <summary>
        /// The returned text also serves as the title of the error notification in
        /// ExecuteDefaultCommand.
        /// </summary>
        public override string ToString()
        {
            return "Edit / Update Insurance";
        }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);

            // IsBusy stays true until the completion handler of the combined query runs.
            IsBusy = true;

            // The check below goes through IsNullOrEmpty, so an absent value and an empty value
            // both take the new-record branch.
            InsuranceId = navigationContext.Parameters["InsuranceId"];

            if (!string.IsNullOrEmpty(insuranceId))
            {
                var insurerQuery = DataQueryService
                    .GetDataItem<Insurer>("Insurer", insuranceId, true, 5);

                // With this overload, CombineLatest emits a list in argument order. It emits only
                // after every source has produced at least one value, and again whenever any
                // source produces another. The handler can therefore run more than once, and each
                // run reassigns every list and copies the insurer again. The completion callback
                // fires only after all seven sources have completed.
                var combineQuery = Observable.CombineLatest<object>(
                    insurerQuery,
                    Ref.State,                       
                    Ref.InsuranceStatus,
                    Ref.TypeOfInsurer,
                    Ref.InsuranceScreenDisplay,                
                    Ref.RxBillingStatus,
                    Ref.InsuranceType).Subscribe(xlist =>
                    {
                        // Slot 0 holds the insurer, so each reference list sits one index later
                        // than in the new-record branch. For example, State is at 1 here and at 0
                        // there. If an element is not a List<ReferenceData>, the as cast yields
                        // null.
                        StateList = xlist[1] as List<ReferenceData>;
                        InsurerStatusList = xlist[2] as List<ReferenceData>;
                        if (InsurerStatusList != null)
                        {
                            // Only entries whose Id is "0", "1" or "4" are kept. A list with Ids 0
                            // through 5 would shrink to three entries. The property is assigned
                            // twice in a row, so it raises two change notifications.
                            InsurerStatusList = InsurerStatusList.Where(x => x.Id == "0" ||
                                                                             x.Id == "1" ||
                                                                             x.Id == "4")
                                                                 .ToList();
                        }
                        TypeOfInsurerList = xlist[3] as List<ReferenceData>;
                        InsurerScreenDisplayList = xlist[4] as List<ReferenceData>;
                        RxStatusList = xlist[5] as List<ReferenceData>;

                        // InsurerTypeList is assigned before the insurer is copied in, so the
                        // InsurerTypeId setter can find the loaded type when mapping sets it.
                        InsurerTypeList = xlist[6] as List<ReferenceData>;

                        CopyFromInsurer(xlist[0] as Insurer);
                    },
                    () =>
                    {
                        // Dirty tracking is started only here, after the lists and the insurer
                        // values are already in place.
                        IsBusy = false;
                        BeginDirtyTracking();
                        SetDefaultFocus = true;
                        SetSecondaryFocus = false;
                    });
            }

            else
            {
                // A new record loads the same reference sources without the insurer query, so the
                // indices below start at 0.
                var combineQuery = Observable.CombineLatest<object>(
                    Ref.State,                       
                    Ref.InsuranceStatus,
                    Ref.TypeOfInsurer,
                    Ref.InsuranceScreenDisplay,                
                    Ref.RxBillingStatus,
                    Ref.InsuranceType).Subscribe(xlist =>
                    {
                        StateList = xlist[0] as List<ReferenceData>;
                        InsurerStatusList = xlist[1] as List<ReferenceData>;

                        if (InsurerStatusList != null)
                        {
                            InsurerStatusList = InsurerStatusList.Where(x => x.Id == "0" ||
                                                                             x.Id == "1" ||
                                                                             x.Id == "4")
                                                                 .ToList();
                        }

                        TypeOfInsurerList = xlist[2] as List<ReferenceData>;
                        InsurerScreenDisplayList = xlist[3] as List<ReferenceData>;
                        RxStatusList = xlist[4] as List<ReferenceData>;

                        InsurerTypeList = xlist[5] as List<ReferenceData>;
                    },
                    () =>
                    {
                        IsBusy = false;
                        BeginDirtyTracking();
                        SetDefaultFocus = true;
                        SetSecondaryFocus = false;
                    });
            }
        }

        /// <summary>
        /// The command either closes without saving, stops on invalid input, or sends one add or
        /// change message and reacts to the reply.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            // With no changes, the view returns without sending anything. KeepAlive is cleared
            // before GoBack on both exit paths of this method.
            if (IsDirty == false)
            {
                KeepAlive = false;
                GoBack();
                return;
            }

            // Validate returns false when the form has errors. In that case no message is sent and
            // the view stays open.
            if (Validate() == false)
            {
                return;
            }

            var messages = new List<IMessage>();

            // An empty InsuranceId means the form was opened for a new record, so an AddInsurance
            // message is built. Otherwise a ChangeInsurance message is built.
            if (string.IsNullOrEmpty(InsuranceId))
            {
                var addInsurance = new AddInsurance();

                // The configured AutoMapper map copies this view model's properties onto the
                // message.
                Mapper.Map(this, addInsurance);

                messages.Add(addInsurance);
            }

            else
            {
                var changeInsurance = new ChangeInsurance();

                Mapper.Map(this, changeInsurance);

                messages.Add(changeInsurance);
            }

            if (messages.Count == 0)
            {
                return;
            }

            // Exactly one message is sent, so only the first response is examined.
            MessageService.Execute(messages.ToArray()).Subscribe(x =>
            {
                if (x[0].ResponseType == ResponseType.Success)
                {
                    // Publishing this event tells its subscribers that a maintenance item changed,
                    // before the view closes.
                    EventAggregator.Publish(new TableMaintenanceItemChangedEvent());

                    KeepAlive = false;
                    GoBack();
                }

                // Display Error Message
                else
                {
                    // The response code is used as the key into the error string resources.
                    // ResourceManager.GetString returns null when no resource has that key.
                    var data = x[0].ResponseCode;
                    RaiseErrorNotification(ToString(),
                                           PatientInsuranceErrorStrings.ResourceManager.GetString(data),
                                           null);
                }

                // Completion is signalled after both success and failure. The early returns at the
                // top of the method do not reach this call.
                DefaultCommandCompletedObserver.OnCompleted();
            });
        }

        /// <summary>
        /// Mapping goes through this object's public setters, so each mapped field raises
        /// notification and revalidates. InsurerTypeId also updates CanEditScreenDisplay as it is
        /// set.
        /// </summary>
        private void CopyFromInsurer(Insurer insurer)
        {
            Mapper.Map(insurer, this);
        }
    }
}
