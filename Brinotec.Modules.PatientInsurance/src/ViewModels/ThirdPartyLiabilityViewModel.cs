/*
 * Backs a form for adding or editing a patient's third-party liability insurance record.
 * Initialize loads either the existing record or, for a new one, only its insurer, and starts
 * dirty tracking once the values are in place. Each editable property re-runs validation on every
 * change, including changes made while the record is being mapped in. ExecuteDefaultCommand turns
 * the current values into a single add or change message, sends it, and then either resets the
 * patient workspace or shows an error. Two autocomplete commands fill the insurer and group-plan
 * result lists that the selections are made from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Brinotec.Common.Messages;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Brinotec.Common.Models;
using AutoMapper;
using FluentValidation;
using Brinotec.Modules.PatientInsurance.Validators;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Modules.PatientInsurance.Models;
using Brinotec.Modules.PatientInsurance.Messages;
using Brinotec.Modules.PatientInsurance.Resources;

namespace Brinotec.Modules.PatientInsurance.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ThirdPartyLiabilityViewModel : InsuranceViewModelBase
    {

        #region Backing Fields and Properties

        /// <summary>
        /// Every editable field below follows the same pattern: store the value, raise change
        /// notification, then call Validate. The errors therefore follow each keystroke, and also
        /// each field written by Mapper.Map when a record loads.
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

        private string _ThirdPartyLiabilityId;
        public string ThirdPartyLiabilityId
        {
            get { return _ThirdPartyLiabilityId; }
            set
            {
                _ThirdPartyLiabilityId = value;
                RaisePropertyChanged(() => ThirdPartyLiabilityId);
                Validate();
            }
        }

        private DateTime? _DateOfInjury;
        public DateTime? DateOfInjury
        {
            get { return _DateOfInjury; }
            set
            {
                _DateOfInjury = value;
                RaisePropertyChanged(() => DateOfInjury);
                Validate();
            }
        }

        /// <summary>
        /// This bound value is not what gets saved as the insurer. After mapping,
        /// ExecuteDefaultCommand sets the message's InsurerId from SelectedInsurer: always on
        /// change, and only when an insurer is selected on add.
        /// </summary>
        private long? _InsurerId;
        public long? InsurerId
        {
            get { return _InsurerId; }
            set
            {
                _InsurerId = value;
                RaisePropertyChanged(() => InsurerId);
                Validate();
            }
        }

        private string _PolicyNumber;
        public string PolicyNumber
        {
            get { return _PolicyNumber; }
            set
            {
                _PolicyNumber = value;
                RaisePropertyChanged(() => PolicyNumber);
                Validate();
            }
        }

        private DateTime? _EffectiveDate;
        public DateTime? EffectiveDate
        {
            get { return _EffectiveDate; }
            set
            {
                _EffectiveDate = value;
                RaisePropertyChanged(() => EffectiveDate);
                Validate();
            }
        }

        private DateTime? _EndingDate;
        public DateTime? EndingDate
        {
            get { return _EndingDate; }
            set
            {
                _EndingDate = value;
                RaisePropertyChanged(() => EndingDate);
                Validate();
            }
        }

        /// <summary>
        /// This is held as a string. On save it is replaced by SelectedGroupInsurance.ID converted
        /// with ToString, in the same way InsurerId is taken from SelectedInsurer.
        /// </summary>
        private string _GroupInsuranceId;
        public string GroupInsuranceId
        {
            get { return _GroupInsuranceId; }
            set
            {
                _GroupInsuranceId = value;
                RaisePropertyChanged(() => GroupInsuranceId);
                Validate();
            }
        }

        private string _ResponsiblePartyName;
        public string ResponsiblePartyName
        {
            get { return _ResponsiblePartyName; }
            set
            {
                _ResponsiblePartyName = value;
                RaisePropertyChanged(() => ResponsiblePartyName);
                Validate();
            }
        }

        private string _ResponsiblePartySsn;
        public string ResponsiblePartySsn
        {
            get { return _ResponsiblePartySsn; }
            set
            {
                _ResponsiblePartySsn = value;
                RaisePropertyChanged(() => ResponsiblePartySsn);
                Validate();
            }
        }

        private string _PatientsAttorney;
        public string PatientsAttorney
        {
            get { return _PatientsAttorney; }
            set
            {
                _PatientsAttorney = value;
                RaisePropertyChanged(() => PatientsAttorney);
                Validate();
            }
        }

        private string _CauseOfInjury;
        public string CauseOfInjury
        {
            get { return _CauseOfInjury; }
            set
            {
                _CauseOfInjury = value;
                RaisePropertyChanged(() => CauseOfInjury);
                Validate();
            }
        }

        private string _DescriptionOfInjury;
        public string DescriptionOfInjury
        {
            get { return _DescriptionOfInjury; }
            set
            {
                _DescriptionOfInjury = value;
                RaisePropertyChanged(() => DescriptionOfInjury);
                Validate();
            }
        }

        private string _Notes;
        public string Notes
        {
            get { return _Notes; }
            set
            {
                _Notes = value;
                RaisePropertyChanged(() => Notes);
                Validate();
            }
        }

        private string _ClaimNumber;
        public string ClaimNumber
        {
            get { return _ClaimNumber; }
            set
            {
                _ClaimNumber = value;
                RaisePropertyChanged(() => ClaimNumber);
                Validate();
            }
        }

        private DateTime? _DateLastWorked;
        public DateTime? DateLastWorked
        {
            get { return _DateLastWorked; }
            set
            {
                _DateLastWorked = value;
                RaisePropertyChanged(() => DateLastWorked);
                Validate();
            }
        }

        private DateTime? _DisabilityStartDate;
        public DateTime? DisabilityStartDate
        {
            get { return _DisabilityStartDate; }
            set
            {
                _DisabilityStartDate = value;
                RaisePropertyChanged(() => DisabilityStartDate);
                Validate();
            }
        }

        private DateTime? _DisabilityEndDate;
        public DateTime? DisabilityEndDate
        {
            get { return _DisabilityEndDate; }
            set
            {
                _DisabilityEndDate = value;
                RaisePropertyChanged(() => DisabilityEndDate);
                Validate();
            }
        }

        private DateTime? _WorkReturnAuthDate;
        public DateTime? WorkReturnAuthDate
        {
            get { return _WorkReturnAuthDate; }
            set
            {
                _WorkReturnAuthDate = value;
                RaisePropertyChanged(() => WorkReturnAuthDate);
                Validate();
            }
        }

        private string _ContactInfo;
        public string ContactInfo
        {
            get { return _ContactInfo; }
            set
            {
                _ContactInfo = value;
                RaisePropertyChanged(() => ContactInfo);
                Validate();
            }
        }


        #endregion

        /// <summary>
        /// Rebuilt as a new one-element list on every valid save. It holds the single add or change
        /// message passed to MessageService.
        /// </summary>
        public List<IMessage> Messages { get; set; }

        public ThirdPartyLiabilityViewModel()
        {

            // The validator is created first, because every property setter calls Validate and
            // AddSiteValidationRules casts Validator back to this concrete type.
            Validator = new ThirdPartyLiabilityViewModelValidator();

            GroupInsuranceSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnGroupInsuranceSearch);
            InsurerSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnInsurerSearch);
            InsurerSelectedItemCommand = new DelegateCommand<Insurer>(OnInsurerSelectedItemCommand);

            // The result collections start out empty rather than null, so the search commands
            // always have a collection to fill.
            GroupInsuranceSearchResults = new ObservableCollection<EmployerGroupInsurance>();
            InsurerSearchResults = new ObservableCollection<Insurer>(); 

            MinDate = new DateTime(1870, 12, 31);

            // TodayDate is captured once here and is not refreshed if the view stays open past
            // midnight.
            TodayDate = DateTime.Today;

            // "1/1/1960" gives the same date whether the current culture reads month/day or
            // day/month, so this parse does not depend on culture. MaxEligibilityDate is today
            // plus two years, fixed at construction.
            MinEligibilityDate = DateTime.Parse("1/1/1960");
            MaxEligibilityDate = DateTime.Today.AddYears(2);
        }

        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            // The form stays busy, with no default focus, until the asynchronous load below
            // completes. Both branches clear IsBusy and set SetDefaultFocus inside their
            // callbacks.
            IsBusy = true;
            SetDefaultFocus = false;
            // The base initialization runs first, and only then is InsuranceId tested to choose
            // between edit and add.
            base.Initialize(navigationContext);
            if (InsuranceId != null)
            {
                // Edit path: the stored record is fetched. Assigning it to DateOfThirdPartyInjury
                // copies its fields onto this view model. BeginDirtyTracking is called only
                // afterwards, so the loaded values are in place before tracking starts.
                DataQueryService.GetDataItem<DateOfThirdPartyInjury>("ThirdPartyLiability", this.InsuranceId, true, 5).Subscribe(p =>
                    {
                        this.DateOfThirdPartyInjury = p;
                        this.BeginDirtyTracking();
                        IsBusy = false;
                        SetDefaultFocus = true;
                    });
            }
            else
            {
                // Add path: no record exists yet, so only the insurer identified by AddInsurerId
                // is fetched and preselected before tracking begins.
                DataQueryService.GetDataItem<Insurer>("Insurer", this.AddInsurerId, false, 5).Subscribe(x =>
                {
                    this.SelectedInsurer = x;
                    this.BeginDirtyTracking();
                    IsBusy = false;
                    SetDefaultFocus = true;
                });
            }
        }

        protected override void AddSiteValidationRules()
        {
            // string.Equals here is ordinal and case-sensitive. Only mandatory-field entries whose
            // SiteRequiredFileName is exactly "THIRD PARTY LIABILITY" become required rules, and
            // entries differing only in case are skipped.
            var requiredMandatoryValidationRules =
                from file in MandatoryFields
                where file.SiteRequiredFileName.Equals("THIRD PARTY LIABILITY")
                select file;

            ((ThirdPartyLiabilityViewModelValidator)Validator).AddRequiredRules(requiredMandatoryValidationRules);

        }

        /// <summary>
        /// This is a write-only entry point for loaded data. Mapper.Map pushes matching values
        /// through the validating setters one at a time. The insurer and group plan are not plain
        /// fields, so they are copied separately and only when a record was supplied.
        /// </summary>
        public DateOfThirdPartyInjury DateOfThirdPartyInjury
        {
            set
            {
                Mapper.Map(value, this);

                if (value != null)
                {
                    this.SelectedInsurer = value.Insurer;
                    this.SelectedGroupInsurance = value.GroupInsurance;
                }
            }
        }

        private void OnInsurerSelectedItemCommand(Insurer item)
        {
            long id = item.ID;
        }

        #region Prism Behaviors

        public ICommand GroupInsuranceSearchCommand { get; set; }

        public ICommand InsurerSearchCommand { get; set; }

        public ICommand InsurerSelectedItemCommand { get; set; }

        private ObservableCollection<Insurer> insurerSearchResults;
        public ObservableCollection<Insurer> InsurerSearchResults
        {
            get { return insurerSearchResults; }
            set
            {
                insurerSearchResults = value;
                this.RaisePropertyChanged(() => InsurerSearchResults);
            }
        }

        /// <summary>
        /// Unlike the editable fields, this setter does not call Validate. It is the source of the
        /// InsurerId written into the saved message.
        /// </summary>
        private Insurer selectedInsurer;
        public Insurer SelectedInsurer
        {
            get { return selectedInsurer; }
            set
            {
                selectedInsurer = value;
                this.RaisePropertyChanged(() => SelectedInsurer);
            }
        }

        private ObservableCollection<EmployerGroupInsurance> groupInsuranceSearchResults;
        public ObservableCollection<EmployerGroupInsurance> GroupInsuranceSearchResults
        {
            get { return groupInsuranceSearchResults; }
            set
            {
                groupInsuranceSearchResults = value;
                this.RaisePropertyChanged(() => GroupInsuranceSearchResults);
            }
        }

        /// <summary>
        /// This is the source of GroupInsuranceId on save, and its ID is converted to a string
        /// there.
        /// </summary>
        private EmployerGroupInsurance selectedGroupInsurance;
        public EmployerGroupInsurance SelectedGroupInsurance
        {
            get { return selectedGroupInsurance; }
            set
            {
                selectedGroupInsurance = value;
                this.RaisePropertyChanged(() => SelectedGroupInsurance);
            }
        }

        public DateTime TodayDate { get; set; }

        public DateTime MinEligibilityDate { get; set; }

        public DateTime MaxEligibilityDate { get; set; }

        /// <summary>
        /// The date bounds are plain auto-properties with no change notification. They are set once
        /// in the constructor and not updated after that.
        /// </summary>
        public DateTime MinDate { get; set; }
        #endregion

        /// <summary>
        /// When nothing has changed, the view closes without sending anything. When values have
        /// changed but fail validation, the method returns without sending a message or signalling
        /// DefaultCommandCompletedObserver. Only a dirty, valid form reaches MessageService.
        /// </summary>
        protected override void ExecuteDefaultCommand(object obj)
        {
            if (IsDirty)
            {
                bool valid = Validate();

                if (valid)
                {
                    // This test is true only when InsuranceId holds a long value. A null id falls
                    // through to the add branch.
                    if (this.InsuranceId is long)
                    {
                        ChangeThirdPartyLiability entity = new ChangeThirdPartyLiability();

                        Mapper.Map(this, entity);
                        
                        // This is assigned after mapping, so the record id from navigation
                        // overrides whatever Mapper copied from the ThirdPartyLiabilityId
                        // property.
                        entity.ThirdPartyLiabilityId = this.InsuranceId;

                        // Both values are overwritten after mapping. With no insurer or group plan
                        // selected, null is sent for that field.
                        entity.InsurerId = (this.SelectedInsurer != null) ? this.SelectedInsurer.ID : (long?)null;
                        entity.GroupInsuranceId = (this.SelectedGroupInsurance != null) ? this.SelectedGroupInsurance.ID.ToString() : null;

                        this.Messages = new List<IMessage>();

                        this.Messages.Add(entity);
                    }
                    else
                    {
                        AddThirdPartyLiability entity = new AddThirdPartyLiability();

                        Mapper.Map(this, entity);

                        // The add branch assigns these only when a selection exists, so without
                        // one the message keeps whatever Mapper.Map placed there.
                        if(this.SelectedInsurer != null)
                            entity.InsurerId = this.SelectedInsurer.ID;

                        if(this.SelectedGroupInsurance != null)
                            entity.GroupInsuranceId = this.SelectedGroupInsurance.ID.ToString();

                        this.Messages = new List<IMessage>();

                        this.Messages.Add(entity);
                    }

                    // Only res[0] is inspected, which matches the single message in Messages.
                    // DefaultCommandCompletedObserver.OnCompleted runs after either outcome.
                    MessageService.Execute(Messages.ToArray())
                        .Subscribe(res =>
                        {
                            if (res[0].ResponseType == ResponseType.Normal)
                            {
                                // On success, an alternate-resources-changed event for this
                                // patient is published. KeepAlive is then cleared and the
                                // workspace reset, the same steps as the unchanged-form branch.
                                EventAggregator.Publish(new PatientAlternateResourcesChangedEvent(PatientId, AlternateResourceData.ThirdPartyLiability));
                                KeepAlive = false;
                                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                            }
                            else
                            {
                                string errResponseCode = res[0].ResponseCode;
                                // The error text is looked up by ResponseCode in the resource
                                // strings. ResourceManager.GetString returns null when no entry
                                // has that name.
                                RaiseErrorNotification("Third Party Liability", PatientInsuranceErrorStrings.ResourceManager.GetString(errResponseCode));
                            }
                            DefaultCommandCompletedObserver.OnCompleted();
                        });
                }
            }
            else
            {
                // When the form is unchanged, there is nothing to save, so the view is dropped and
                // the patient workspace is reset straight away.
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
            }
        }

        /// <summary>
        /// Group plans whose name or number contain the text (EmployerGroupInsurance/Search).
        /// </summary>
        private void OnGroupInsuranceSearch(AutoCompleteSearchCommandArgs args)
        {
            SearchResults.Fill(DataQueryService.GetDataItems<EmployerGroupInsurance>("EmployerGroupInsurance", "Search", SearchResults.Text(args)), args, GroupInsuranceSearchResults);
        }

        /// <summary>
        /// Insurers whose name, long name, tax id or control number match the text (Insurer/Search).
        /// </summary>
        private void OnInsurerSearch(AutoCompleteSearchCommandArgs args)
        {
            // This passes the current InsurerSearchResults instance to Fill, so if the property is
            // replaced later, later searches fill the new collection instead of the one created in
            // the constructor.
            SearchResults.Fill(DataQueryService.GetDataItems<Insurer>("Insurer", "Search", SearchResults.Text(args)), args, InsurerSearchResults);
        }
    }
}
