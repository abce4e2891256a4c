/*
 * Backs the screen that adds a patient record flag assignment or edits an existing one. Data
 * reaches the view model through load callbacks: either the national flag list for a new
 * assignment or an existing assignment copied in with AutoMapper. Property setters re-run
 * validation and keep the edit flags and review-date limits consistent. Choosing a national flag
 * and choosing a local flag exclude each other. Saving sends one add or change message and resets
 * the patient workspace when the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using AutoMapper;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.PatientProfile.Messages;
using Brinotec.Modules.PatientProfile.Models;
using Brinotec.Modules.PatientProfile.Resources;
using Brinotec.Modules.PatientProfile.Validators;

namespace Brinotec.Modules.PatientProfile.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PatientFlagsEditViewModel : PatientScopedEditViewModel {

        public PatientFlagsEditViewModel()
        {
            Validator = new PatientFlagsEditViewModelValidator();
            LocalFlagSearchResults = new ObservableCollection<PrfLocalFlag>();
            PersonSearchResults = new ObservableCollection<Person>();
            FlagSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSearchFlag);
            PersonSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnSearchPerson);
            // The review-date window starts closed at today. It only widens once a local flag with
            // a non-zero review frequency is chosen.
            MinDateValue = DateTime.Today;
            MaxDateValue = DateTime.Today;
            IsNationalFlag = false;
            IsNewAssignment = true;
        }

        #region Properties

        private List<PatientRecordFlag> _patientRecordFlags;
        public List<PatientRecordFlag> PatientRecordFlags
        {
            get { return _patientRecordFlags; }
            set
            {
                _patientRecordFlags = value;
                RaisePropertyChanged(() => PatientRecordFlags);
            }
        }

        private ObservableCollection<PrfNationalFlag> _nationalFlags;
        public ObservableCollection<PrfNationalFlag> NationalFlags
        {
            get { return _nationalFlags; }
            set
            {
                _nationalFlags = value;
                RaisePropertyChanged(() => NationalFlags);
            }
        }

        private ObservableCollection<Institution> _institutionList;
        public ObservableCollection<Institution> InstitutionList {
            get { return _institutionList; }
            set {
                _institutionList = value;
                RaisePropertyChanged(() => InstitutionList);
            }
        }

        /// <summary>
        /// Write-only. Assigning an assignment copies its values onto this view model's properties,
        /// so each mapped setter runs with its validation and side effects.
        /// </summary>
        private PrfAssignment CurrentAssignment
        {
            set { Mapper.Map(value, this); }
        }

        private string _prfAssignmentId;
        public string PrfAssignmentId
        {
            get { return _prfAssignmentId; }
            set
            {
                _prfAssignmentId = value;
                RaisePropertyChanged(() => PrfAssignmentId);
            }
        }

        private bool _status;
        public bool Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(()=>Status);
                Validate();
                // Keeps CanEditReviewDate equal to Status AND CanEditAssignment. The
                // CanEditAssignment setter applies the same rule from the other side.
                CanEditReviewDate = CanEditAssignment && value;
            }
        }

        private long _ownerSiteId;
        public long OwnerSiteId
        {
            get { return _ownerSiteId; }
            set
            {
                _ownerSiteId = value;
                RaisePropertyChanged(()=>OwnerSiteId);
            }
        }

        private long _originatingSiteId;
        public long OriginatingSiteId
        {
            get { return _originatingSiteId; }
            set
            {
                _originatingSiteId = value;
                RaisePropertyChanged(()=>OriginatingSiteId);
            }
        }

        private long? _nationalFlagId;
        public long? NationalFlagId
        {
            get { return _nationalFlagId; }
            set
            {
                // A value of -1 is stored as null. It is therefore passed to OnFlagTypeChanged as
                // "no flag" and does not clear the local flag.
                if (value == -1)
                {
                    value = null;
                }
                _nationalFlagId = value;
                RaisePropertyChanged(()=>NationalFlagId);
                // Category one is the national flag. A non-null value clears any chosen local flag
                // and resets the review dates.
                OnFlagTypeChanged(RecordFlagType.CategoryOne, value);
            }
        }

        private string _assignmentNarrative;
        public string AssignmentNarrative
        {
            get { return _assignmentNarrative; }
            set
            {
                _assignmentNarrative = value;
                RaisePropertyChanged(() => AssignmentNarrative);
                Validate();
            }
        }

        private string _historyComments;
        public string HistoryComments
        {
            get { return _historyComments; }
            set
            {
                _historyComments = value;
                RaisePropertyChanged(() => HistoryComments);
                Validate();
            }
        }

        private DateTime? _reviewData;
        public DateTime? ReviewDate
        {
            get { return _reviewData; }
            set
            {
                _reviewData = value;
                RaisePropertyChanged(()=>ReviewDate);
                Validate();
            }
        }

        private bool _canEditReviewDate;
        public bool CanEditReviewDate
        {
            get { return _canEditReviewDate; }
            set
            {
                _canEditReviewDate = value;
                RaisePropertyChanged(()=>CanEditReviewDate);
            }
        }

        private bool _canEditAssignment;
        public bool CanEditAssignment
        {
            get { return _canEditAssignment; }
            set
            {
                _canEditAssignment = value;
                RaisePropertyChanged(()=>CanEditAssignment);
                // Mirror of the rule in the Status setter. ConfigureReviewDate can later force
                // this to false when the flag has no review frequency.
                CanEditReviewDate = Status && value;
            }
        }

        private bool _isNewAssignment;
        public bool IsNewAssignment
        {
            get { return _isNewAssignment; }
            set
            {
                _isNewAssignment = value;
                RaisePropertyChanged(()=>IsNewAssignment);
            }
        }

        private bool _isNationalFlag;
        public bool IsNationalFlag
        {
            get { return _isNationalFlag; }
            set
            {
                _isNationalFlag = value;
                RaisePropertyChanged(()=>IsNationalFlag);
            }
        }

        private DateTime _minDateValue;
        public DateTime MinDateValue
        {
            get { return _minDateValue; }
            set
            {
                _minDateValue = value;
                RaisePropertyChanged(()=>MinDateValue);
            }
        }

        private DateTime _maxDateValue;
        public DateTime MaxDateValue
        {
            get { return _maxDateValue; }
            set
            {
                _maxDateValue = value;
                RaisePropertyChanged(()=>MaxDateValue);
            }
        }

        #region Local Flag Search

        private ObservableCollection<PrfLocalFlag> localFlagSearchResults;
        public ObservableCollection<PrfLocalFlag> LocalFlagSearchResults
        {
            get { return localFlagSearchResults; }
            set
            {
                localFlagSearchResults = value;
                RaisePropertyChanged(() => LocalFlagSearchResults);
            }
        }

        public ICommand FlagSearchCommand { get; private set; }

        private PrfLocalFlag _selectedFlag;
        public PrfLocalFlag SelectedFlag
        {
            get { return _selectedFlag; }
            set
            {
                _selectedFlag = value;
                RaisePropertyChanged(()=>SelectedFlag);
                // Category two is the local flag. A non-null value clears NationalFlagId and
                // recomputes the review-date window from the flag's ReviewFrequencyDays.
                OnFlagTypeChanged(RecordFlagType.CategoryTwo, value);
            }
        }

        #endregion

        #region Person Search

        private ObservableCollection<Person> personSearchResults;
        public ObservableCollection<Person> PersonSearchResults
        {
            get { return personSearchResults; }
            set
            {
                personSearchResults = value;
                RaisePropertyChanged(() => PersonSearchResults);
            }
        }

        public ICommand PersonSearchCommand { get; private set; }

        private Person _selectedPerson;
        public Person SelectedPerson
        {
            get { return _selectedPerson; }
            set
            {
                _selectedPerson = value;
                RaisePropertyChanged(()=>SelectedPerson);
                // Validation runs when the approver changes. A new assignment reads
                // SelectedPerson.Id when it is saved, so SelectedPerson must be set by then.
                Validate();
            }
        }

        #endregion

        #endregion

        #region Methods

        protected override void ExecuteDefaultCommand(object obj)
        {
            base.ExecuteDefaultCommand(obj);
            // An invalid form stops here and nothing is sent. An unchanged but valid form simply
            // closes the workspace.
            if(!Validate())
            {
                return;
            }
            if(!IsDirty)
            {
                KeepAlive = false;
                PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                return;
            }
            var messages = new List<IMessage>();
            // An empty or whitespace assignment id means the assignment has not been saved yet, so
            // it is added rather than changed.
            if (string.IsNullOrWhiteSpace(PrfAssignmentId))
            {
                // Set before mapping so the originating site copied into the add message equals
                // the owner site.
                OriginatingSiteId = OwnerSiteId;
                var saveAssignment = new AddPrfAssignment {ApproverId = SelectedPerson.Id};
                Mapper.Map(this, saveAssignment);
                // Set after the mapping so the explicit flag id is the last value written. A local
                // flag takes precedence, and only when there is none is the national flag id sent.
                if (SelectedFlag != null)
                {
                    saveAssignment.LocalFlagId = SelectedFlag.ID;
                }
                else
                {
                    saveAssignment.NationalFlagId = NationalFlagId;
                }
                messages.Add(saveAssignment);
            }
            else
            {
                var saveAssignment = new ChangePrfAssignment();
                Mapper.Map(this, saveAssignment);
                messages.Add(saveAssignment);
            }
            // Only the first response is inspected, which matches the single message in the array.
            // On failure the response code is used as a key into the error string resources.
            MessageService.Execute(messages.ToArray()).Subscribe(res =>
            {
                if (res[0].ResponseType == ResponseType.Success)
                {
                    KeepAlive = false;
                    PatientWorkspaceService.ResetPatientWorkspace(PatientId);
                    EventAggregator.Publish(new PatientProfileChangedEvent(PatientId, ProfileData.Flags));
                }
                else
                {
                    WorkspaceService.ShowError("Patient Flags", PatientProfileErrorStrings.ResourceManager.GetString(res[0].ResponseCode));
                }
            });
        }

        /// <summary>
        /// Used for an existing assignment. The window runs from the current review date, or today
        /// if there is none, to that date plus ReviewFrequencyDays. For example, a 90-day frequency
        /// allows dates up to 90 days after the stored review date.
        /// </summary>
        private void ConfigureReviewDate()
        {
            if (SelectedFlag !=null)
            {
                if (SelectedFlag.ReviewFrequencyDays != 0)
                {
                    MinDateValue = ReviewDate.HasValue ? ReviewDate.Value : DateTime.Today;
                    MaxDateValue = ReviewDate.HasValue ? ReviewDate.Value.AddDays(SelectedFlag.ReviewFrequencyDays) : DateTime.Today.AddDays(SelectedFlag.ReviewFrequencyDays);
                }
                else
                {
                    // A local flag with a zero review frequency gives no window, so the date is
                    // locked even if Status and CanEditAssignment allow editing.
                    CanEditReviewDate = false;
                }
            }
            RaisePropertyChanged(()=>ReviewDate);
        }

        /// <summary>
        /// Clears the other selection through its backing field rather than its setter, so the
        /// setters do not call back into each other. Passing null clears neither selection but
        /// still resets the dates.
        /// </summary>
        private void OnFlagTypeChanged(RecordFlagType flagType, object flag)
        {
            if(flagType == RecordFlagType.CategoryOne && flag != null)
            {
                // Only the backing field is cleared. The change notifications raised just after
                // this update the view.
                _selectedFlag = null;
            }
            else if(flagType == RecordFlagType.CategoryTwo && flag != null)
            {
                _nationalFlagId = null;
            }
            RaisePropertyChanged(()=>SelectedFlag);
            RaisePropertyChanged(()=>NationalFlagId);
            MinDateValue = DateTime.Today;
            // The date is reset to today on every flag change. This setter also re-runs
            // validation.
            ReviewDate = DateTime.Today;
            if(SelectedFlag != null)
            {
                if(SelectedFlag.ReviewFrequencyDays != 0)
                {
                    // With a 30-day frequency, the maximum and the proposed review date both
                    // become today plus 30 days. A national flag leaves MaxDateValue as it was.
                    MaxDateValue = DateTime.Today.AddDays(SelectedFlag.ReviewFrequencyDays);
                    ReviewDate = MaxDateValue;
                }
                else
                {
                    MaxDateValue = DateTime.Today;
                }
            }
            RaisePropertyChanged(()=>ReviewDate);
        }

        /// <summary>
        /// Handles the new-assignment load. PatientRecordFlags and InstitutionList must already be
        /// set, because both are read here.
        /// </summary>
        private void OnNationalFlagsLoaded(IList<PrfNationalFlag> flags)
        {
            NationalFlags = new ObservableCollection<PrfNationalFlag>(flags);
            // Removes national flags the patient already has, matched by name, so the same
            // national flag cannot be offered twice.
            foreach (var rf in PatientRecordFlags)
            {
                var retFlag = NationalFlags.FirstOrDefault(n => n.Name == rf.NationalFlagName);
                if (retFlag != null)
                    NationalFlags.Remove(retFlag);
            }
            var ownerSite = InstitutionList.FirstOrDefault(inst => inst.ID == AppContext.CurrentDivision.ID);
            // The owner site defaults to the current division when it is in the institution list,
            // and to 0 otherwise.
            OwnerSiteId = ownerSite != null ? ownerSite.ID : 0;
            IsNewAssignment = true;
            CanEditAssignment = true;
        }

        private void OnNewAssignmentLoadCompleted()
        {
            IsNewAssignment = true;
            CanEditAssignment = true;
            IsNationalFlag = false;
            Status = true;
            IsBusy = false;
            // Dirty tracking begins only after the defaults above are set, so the values written
            // during loading come before it starts.
            BeginDirtyTracking();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Expects results[0] to be a List of national flags and results[1] a PrfAssignment. The
        /// casts throw if either has another type.
        /// </summary>
        private void OnAssignmentDataLoaded(IList<object> results)
        {
            NationalFlags = new ObservableCollection<PrfNationalFlag>((List<PrfNationalFlag>)results[0]);
            var ownerSite = ((PrfAssignment)results[1]).OwnerSite;
            // The owner site is added when the list does not already contain it, so an assignment
            // owned by a site missing from the list can still show its owner.
            if (!InstitutionList.Contains(ownerSite))
            {
                InstitutionList.Add(ownerSite);
            }
            CurrentAssignment = results[1] as PrfAssignment;
        }

        private void OnAssignmentLoadCompleted()
        {
            // Only the owning site may edit an existing assignment. Through the CanEditAssignment
            // setter, this also decides whether the review date can be edited.
            CanEditAssignment = AppContext.CurrentDivision.ID == OwnerSiteId;
            IsNewAssignment = false;
            ConfigureReviewDate();
            IsBusy = false;
            BeginDirtyTracking();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        #endregion
    }
}
