/*
 * Backs a form for editing a ward's general configuration: its identifiers, division, status
 * flags, bed counts per bed type, and a list of authorization dates. Every editable property
 * setter raises a change notification and then re-runs Validate, so validation state follows each
 * edit. Authorization dates are edited through a child view model: add or edit maps an
 * AuthorizationDate into it with AutoMapper and shows the entry form. Saving maps the form back
 * into a new AuthorizationDate, records it in CrudManager, replaces the list entry for the same
 * bed type, and copies its bed count into the matching NumberOf…Beds property. Initialize starts
 * tracking once values are loaded, and GetNewAuthorizationDates and GetUpdatedAuthorizationDates
 * hand CrudManager's added and updated models to the caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using AutoMapper;
using FluentValidation;
using Microsoft.Practices.Prism.Commands;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Extensions;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Modules.Adt.ViewModels;
using System;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// Edit view model whose Validate uses the validator assigned in the constructor; Parent must
    /// be set before SelectedDivision is assigned, because that setter reads Parent
    /// unconditionally.
    /// </summary>
    public class GeneralWardConfigurationViewModel : EditViewModel
    {
        #region Fields

        private string _MessageId;
        private string _WardId;
        private string _Name;
        private string _Abbreviation;
        private string _DivisionId;
        private bool _IcuScuWard;
        private bool _ProgressiveCareUnit;
        private bool _Inactive;
        /// <summary>
        /// Bed counts per bed type; OnSaveAuthorizationDateEntry overwrites one of these from each
        /// saved authorization date, chosen by the bed type code.
        /// </summary>
        private int _NumberOfAdultMedicalBeds;
        private int _NumberOfPediatricMedicalBeds;
        private int _NumberOfObstetricBeds;
        private int _NumberOfTuberculosisBeds;
        private int _NumberOfSubstanceAbuseBeds;
        private int _NumberOfMentalHealthBeds;
        private int _NumberOfIcuScuBeds;
        private int _NumberOfPcuBeds;
        private int _NumberOfAdultSurgicalBeds;
        private int _NumberOfPediatricSurgicalBeds;
        private int _NumberOfNewbordBeds;
        private string _NServId;
        private string _SeriouslyIllId;
        private double _PrintOrder;
        private List<long> _AddedRoomBedList;
        private List<long> _RemovedRoomBedList;
        /// <summary>
        /// Collects authorization dates created or changed by saves in this form; its AddedModels
        /// and UpdatedModels lists are what the two Get methods at the end return.
        /// </summary>
        protected ModelCrudManager<string> CrudManager;

        #endregion

        public GeneralWardConfigurationViewModel()
        {
            // The validator is assigned before anything else, because every property setter below
            // calls Validate.
            Validator = new GeneralWardConfigurationViewModelValidator();

            AuthorizationDateViewModel = new WardLocationAuthorizationDateViewModel();

            AddAuthorizationDateCommand = new DelegateCommand(OnAddAuthorizationDate);
            EditAuthorizationDateCommand = new DelegateCommand(OnEditAuthorizationDate);
            // Save is guarded by CanSaveAuthorizationDateEntry, so it only runs while the child
            // entry view model is valid.
            SaveAuthorizationDateEntryCommand = new DelegateCommand(OnSaveAuthorizationDateEntry, CanSaveAuthorizationDateEntry);
            CancelAuthorizationDateEntryCommand = new DelegateCommand(OnCancelAuthorizationDateEntry);
            ReactivateWardCommand = new DelegateCommand(OnReactivateWard);


            AuthorizationDates = new ObservableCollection<AuthorizationDate>();
            CrudManager = new ModelCrudManager<string>();

            // No authorization date is selected at construction, so editing starts disabled.
            CanEditAuthorizationDate = false;
        }

        #region Public Properties

        // Editable Properties
        public string MessageId
        {
            get { return _MessageId; }
            // Stores the value, notifies bindings, then revalidates; the other editable properties
            // down to PrintOrder follow the same three steps.
            set
            {
                _MessageId = value;
                RaisePropertyChanged(() => MessageId);
                Validate();
            }
        }

        public string WardId
        {
            get { return _WardId; }
            set
            {
                _WardId = value;
                RaisePropertyChanged(() => WardId);
                Validate();
            }
        }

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

        public string Abbreviation
        {
            get { return _Abbreviation; }
            set
            {
                _Abbreviation = value;
                RaisePropertyChanged(() => Abbreviation);
                Validate();
            }
        }

        public string DivisionId
        {
            get { return _DivisionId; }
            set
            {
                _DivisionId = value;
                RaisePropertyChanged(() => DivisionId);
                Validate();
            }
        }

        public bool IcuScuWard
        {
            get { return _IcuScuWard; }
            set
            {
                _IcuScuWard = value;
                RaisePropertyChanged(() => IcuScuWard);
                Validate();
            }
        }

        public bool ProgressiveCareUnit
        {
            get { return _ProgressiveCareUnit; }
            set
            {
                _ProgressiveCareUnit = value;
                RaisePropertyChanged(() => ProgressiveCareUnit);
                Validate();
            }
        }

        public bool Inactive
        {
            get { return _Inactive; }
            set
            {
                _Inactive = value;
                RaisePropertyChanged(() => Inactive);
                Validate();
            }
        }

        public int NumberOfAdultMedicalBeds
        {
            get { return _NumberOfAdultMedicalBeds; }
            set
            {
                _NumberOfAdultMedicalBeds = value;
                RaisePropertyChanged(() => NumberOfAdultMedicalBeds);
                Validate();
            }
        }

        public int NumberOfPediatricMedicalBeds
        {
            get { return _NumberOfPediatricMedicalBeds; }
            set
            {
                _NumberOfPediatricMedicalBeds = value;
                RaisePropertyChanged(() => NumberOfPediatricMedicalBeds);
                Validate();
            }
        }

        public int NumberOfObstetricBeds
        {
            get { return _NumberOfObstetricBeds; }
            set
            {
                _NumberOfObstetricBeds = value;
                RaisePropertyChanged(() => NumberOfObstetricBeds);
                Validate();
            }
        }

        public int NumberOfTuberculosisBeds
        {
            get { return _NumberOfTuberculosisBeds; }
            set
            {
                _NumberOfTuberculosisBeds = value;
                RaisePropertyChanged(() => NumberOfTuberculosisBeds);
                Validate();
            }
        }

        public int NumberOfSubstanceAbuseBeds
        {
            get { return _NumberOfSubstanceAbuseBeds; }
            set
            {
                _NumberOfSubstanceAbuseBeds = value;
                RaisePropertyChanged(() => NumberOfSubstanceAbuseBeds);
                Validate();
            }
        }

        public int NumberOfMentalHealthBeds
        {
            get { return _NumberOfMentalHealthBeds; }
            set
            {
                _NumberOfMentalHealthBeds = value;
                RaisePropertyChanged(() => NumberOfMentalHealthBeds);
                Validate();
            }
        }

        public int NumberOfIcuScuBeds
        {
            get { return _NumberOfIcuScuBeds; }
            set
            {
                _NumberOfIcuScuBeds = value;
                RaisePropertyChanged(() => NumberOfIcuScuBeds);
                Validate();
            }
        }

        public int NumberOfPcuBeds
        {
            get { return _NumberOfPcuBeds; }
            set
            {
                _NumberOfPcuBeds = value;
                RaisePropertyChanged(() => NumberOfPcuBeds);
                Validate();
            }
        }

        public int NumberOfAdultSurgicalBeds
        {
            get { return _NumberOfAdultSurgicalBeds; }
            set
            {
                _NumberOfAdultSurgicalBeds = value;
                RaisePropertyChanged(() => NumberOfAdultSurgicalBeds);
                Validate();
            }
        }

        public int NumberOfPediatricSurgicalBeds
        {
            get { return _NumberOfPediatricSurgicalBeds; }
            set
            {
                _NumberOfPediatricSurgicalBeds = value;
                RaisePropertyChanged(() => NumberOfPediatricSurgicalBeds);
                Validate();
            }
        }

        public int NumberOfNewbordBeds
        {
            get { return _NumberOfNewbordBeds; }
            set
            {
                _NumberOfNewbordBeds = value;
                RaisePropertyChanged(() => NumberOfNewbordBeds);
                Validate();
            }
        }

        public string NServId
        {
            get { return _NServId; }
            set
            {
                _NServId = value;
                RaisePropertyChanged(() => NServId);
                Validate();
            }
        }

        public string SeriouslyIllId
        {
            get { return _SeriouslyIllId; }
            set
            {
                _SeriouslyIllId = value;
                RaisePropertyChanged(() => SeriouslyIllId);
                Validate();
            }
        }

        public double PrintOrder
        {
            get { return _PrintOrder; }
            set
            {
                _PrintOrder = value;
                RaisePropertyChanged(() => PrintOrder);
                Validate();
            }
        }

        /// <summary>
        /// Unlike the editable properties above, this setter and the one for RemovedRoomBedList do
        /// not call Validate.
        /// </summary>
        public List<long> AddedRoomBedList
        {
            get { return _AddedRoomBedList; }
            set
            {
                _AddedRoomBedList = value;
                RaisePropertyChanged(() => AddedRoomBedList);
            }
        }

        public List<long> RemovedRoomBedList
        {
            get { return _RemovedRoomBedList; }
            set
            {
                _RemovedRoomBedList = value;
                RaisePropertyChanged(() => RemovedRoomBedList);
            }
        }

        private List<AdtMedicalCenterDivision> divisionList;
        /// <summary>
        /// Lookup lists that the view binds to; replacing a list raises a notification, but changes
        /// inside an existing list do not.
        /// </summary>
        public List<AdtMedicalCenterDivision> DivisionList
        {
            get { return divisionList; }
            set
            {
                divisionList = value;
                RaisePropertyChanged(() => DivisionList);
            }
        }

        private List<ReferenceData> nursingServiceList;
        public List<ReferenceData> NursingServiceList 
        {
            get { return nursingServiceList; }
            set
            {
                nursingServiceList = value;
                RaisePropertyChanged(() => NursingServiceList);
            }
        }

        private List<ReferenceData> seriouslyIllList;
        public List<ReferenceData> SeriouslyIllList
        {
            get { return seriouslyIllList; }
            set
            {
                seriouslyIllList = value;
                RaisePropertyChanged(() => SeriouslyIllList);
            }
        }

        /// <summary>
        /// Plain auto-property, so assigning it raises no change notification.
        /// </summary>
        public AdtStateViewModel State { get; set; }

        private bool displayAddAuthorizationDate;
        public bool DisplayAddAuthorizationDate
        {
            get { return displayAddAuthorizationDate; }
            set
            {
                displayAddAuthorizationDate = value;
                RaisePropertyChanged(() => DisplayAddAuthorizationDate);
            }
        }

        private bool canEditAuthorizationDate;
        public bool CanEditAuthorizationDate
        {
            get { return canEditAuthorizationDate; }
            set
            {
                canEditAuthorizationDate = value;
                RaisePropertyChanged(() => CanEditAuthorizationDate);
            }
        }

        private AuthorizationDate selectedAuthorizationDate;
        public AuthorizationDate SelectedAuthorizationDate
        {
            get { return selectedAuthorizationDate; }
            set
            {
                selectedAuthorizationDate = value;
                RaisePropertyChanged(() => SelectedAuthorizationDate);

                // Editing is enabled exactly while an authorization date is selected; setting the
                // selection to null turns it off again.
                if (value != null)
                    CanEditAuthorizationDate = true;
                else
                    CanEditAuthorizationDate = false;
                Validate();
            }
        }

        private AdtMedicalCenterDivision selectedDivision;
        public AdtMedicalCenterDivision SelectedDivision
        {
            get { return selectedDivision; }
            set
            {
                selectedDivision = value;
                RaisePropertyChanged(() => SelectedDivision);
                // Institution is copied from the chosen division; a null division leaves the
                // previous Institution in place.
                if (value != null)
                {
                    Institution = value.Institution;
                }

                Validate();
                // Parent is dereferenced even when value is null, so a null Parent throws here.
                GarralinAdtParameters insParam = Parent.DefaultDivisionParameters;
                // When the chosen division has no parameters of its own, the parent's default
                // parameters are pointed at a new MedicalCenterDivision built from it, with the ID
                // converted to a string.
                if (value != null && value.Parameters == null)
                {
                    insParam.Division = new MedicalCenterDivision() { ID = value.ID.ToString(), Institution = value.Institution, Name = value.Name };                    
                }

            }
        }

        private Institution institution;
        public Institution Institution
        {
            get { return institution; }
            set
            {
                institution = value;
                RaisePropertyChanged(() => Institution);
            }
        }

        private WardLocationAuthorizationDateViewModel authorizationDateViewModel;
        public WardLocationAuthorizationDateViewModel AuthorizationDateViewModel
        {
            get { return authorizationDateViewModel; }
            set
            {
                authorizationDateViewModel = value;
                RaisePropertyChanged(() => AuthorizationDateViewModel);
            }
        }

        private ObservableCollection<AuthorizationDate> authorizationDates;
        public ObservableCollection<AuthorizationDate> AuthorizationDates
        {
            get { return authorizationDates; }
            set
            {
                authorizationDates = value;
                RaisePropertyChanged(() => AuthorizationDates);
            }
        }

        private bool canEditWard;
        public bool CanEditWard
        {
            get { return canEditWard; }
            set
            {
                canEditWard = value;
                RaisePropertyChanged(() => CanEditWard);
            }
        }

        private bool canInactivateWard;
        public bool CanInactivateWard
        {
            get { return canInactivateWard; }
            set
            {
                canInactivateWard = value;
                RaisePropertyChanged(() => CanInactivateWard);
            }
        }

        /// <summary>
        /// Exposes the base class's dirty flag under a read-only name.
        /// </summary>
        public bool Dirty
        {
            get { return IsDirty; }
        }

        /// <summary>
        /// Each read calls Validate again, so reading Valid also refreshes the validation state.
        /// </summary>
        public bool Valid
        {
            get { return Validate(); }
        }

        public WardConfigurationEditViewModel Parent { get; set; }

        #endregion

        #region Commands

        public ICommand AddAuthorizationDateCommand { get; private set; }
        public ICommand EditAuthorizationDateCommand { get; private set; }
        public ICommand SaveAuthorizationDateEntryCommand { get; private set; }
        public ICommand CancelAuthorizationDateEntryCommand { get; private set; }
        public ICommand ReactivateWardCommand { get; private set; }


        /// <summary>
        /// Does nothing when the ward is not editable; otherwise it selects a new entry dated now
        /// with zero beds, which also enables editing.
        /// </summary>
        private void OnAddAuthorizationDate()
        {
            if (!CanEditWard) return;

            SelectedAuthorizationDate = new AuthorizationDate()
                                                        {
                                                            DateOfAuthorization = DateTime.Now,
                                                            NumberOfBeds = 0
                                                        };
            // The entry's values are copied into the child view model, which the form binds to;
            // the bed type comes from the form, because the new entry has none.
            Mapper.Map(SelectedAuthorizationDate, AuthorizationDateViewModel);

            DisplayAddAuthorizationDate = true;
        }

        private void OnEditAuthorizationDate()
        {
            // Needs both an editable ward and a selected entry; the selection itself is not
            // changed until the save maps the form into a fresh object.
            if (!CanEditWard || SelectedAuthorizationDate == null) return;

            Mapper.Map(SelectedAuthorizationDate, AuthorizationDateViewModel);
            DisplayAddAuthorizationDate = true;
        }

        private void OnSaveAuthorizationDateEntry()
        {
            // build user entered authorization date model off view model
            AuthorizationDate currentAuth = new AuthorizationDate();

            // The form's values go into a new object, so the selected entry is never modified in
            // place.
            Mapper.Map(AuthorizationDateViewModel, currentAuth);

            // check if there is an existing non-transient item with same date and bed type
            // i.e. an authorization date with the same date and bed type in the db
            // if yes, then we need to update the existing item
            if (AuthorizationDates.FirstOrDefault(x => x.DateOfAuthorization.Date == currentAuth.DateOfAuthorization.Date
                && x.BedType.Id == currentAuth.BedType.Id && !x.Transient) != null)
            {
                // make sure the id is set to the db value before putting it in the crud manager
                currentAuth.ID = AuthorizationDates.FirstOrDefault(x => x.DateOfAuthorization.Date == currentAuth.DateOfAuthorization.Date
                && x.BedType.Id == currentAuth.BedType.Id).ID;
            }

            // The date is recorded unless it is transient and already among the added models;
            // equality here is AuthorizationDate's own.
            if (!currentAuth.Transient || !CrudManager.AddedModels.Contains(currentAuth))
            {
                // check if there is an existing added date of the same bed type
                // we need to first remove the old model before adding a new one
                if ((from x in CrudManager.AddedModels where ((AuthorizationDate) x).BedType.Id == currentAuth.BedType.Id select x).Count() > 0)
                {
                    int index = CrudManager.AddedModels.IndexOf((from x in CrudManager.AddedModels where ((AuthorizationDate) x).BedType.Id == currentAuth.BedType.Id select x).FirstOrDefault());
                    CrudManager.AddedModels.RemoveAt(index);
                }

                CrudManager.AddOrUpdateModel(currentAuth);
            }

            // If the list has no equal entry, the first entry with the same bed type is replaced
            // by the new one. For example, saving an "OB" date while an older "OB" entry is listed
            // leaves only the new "OB" entry.
            if (!AuthorizationDates.Contains(currentAuth))
            {
                // check if there is an existing date of the same bed type
                if (AuthorizationDates.FirstOrDefault(x => x.BedType.Id == currentAuth.BedType.Id) != null)
                {
                    AuthorizationDate replacedDate = AuthorizationDates.FirstOrDefault(x => x.BedType.Id == currentAuth.BedType.Id);

                    AuthorizationDates.Remove(replacedDate);
                }

                AuthorizationDates.Add(currentAuth);
                Validate();
            }
            else
            {
                // Otherwise the equal entry is swapped for the new object at the same position.
                AuthorizationDate updatedAuthorizationDate = currentAuth;

                int index = AuthorizationDates.IndexOf(currentAuth);

                AuthorizationDates.RemoveAt(index);
                AuthorizationDates.Insert(index, updatedAuthorizationDate);

                // The collection is rebuilt and reassigned so that the AuthorizationDates property
                // raises its own change notification, on top of the collection's item events.
                ObservableCollection<AuthorizationDate> updatedList = new ObservableCollection<AuthorizationDate>(AuthorizationDates);
                AuthorizationDates = new ObservableCollection<AuthorizationDate>(updatedList);

                Validate();
            }

            // Update numbers of beds
            switch (currentAuth.BedType.Id)
            {
                case "AM":
                    NumberOfAdultMedicalBeds = currentAuth.NumberOfBeds;
                    break;
                case "AS":
                    NumberOfAdultSurgicalBeds = currentAuth.NumberOfBeds;
                    break;
                case "PM":
                    NumberOfPediatricMedicalBeds = currentAuth.NumberOfBeds;
                    break;
                case "PS":
                    NumberOfPediatricSurgicalBeds = currentAuth.NumberOfBeds;
                    break;
                case "OB":
                    NumberOfObstetricBeds = currentAuth.NumberOfBeds;
                    break;
                case "NB":
                    NumberOfNewbordBeds = currentAuth.NumberOfBeds;
                    break;
                case "TB":
                    NumberOfTuberculosisBeds = currentAuth.NumberOfBeds;
                    break;
                case "AL":
                    NumberOfSubstanceAbuseBeds = currentAuth.NumberOfBeds;
                    break;
                case "MH":
                    NumberOfMentalHealthBeds = currentAuth.NumberOfBeds;
                    break;
                case "IC":
                    NumberOfIcuScuBeds = currentAuth.NumberOfBeds;
                    break;
                case "PC":
                    NumberOfPcuBeds = currentAuth.NumberOfBeds;
                    break;
            }

            Validate();

            // clear the values on the entry form
            SelectedAuthorizationDate = null;

            // Hides the entry form; the selection was cleared just above, which also disables
            // editing.
            DisplayAddAuthorizationDate = false;

            // Switches the focus flags back from the secondary element to the default one once the
            // entry form closes.
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// False when the child view model is missing or invalid, which disables the save command.
        /// </summary>
        private bool CanSaveAuthorizationDateEntry()
        {
            return AuthorizationDateViewModel != null && AuthorizationDateViewModel.Valid;
        }

        /// <summary>
        /// Closes the form and drops the selection without touching CrudManager or
        /// AuthorizationDates, so whatever was typed into the form is discarded.
        /// </summary>
        private void OnCancelAuthorizationDateEntry()
        {
            SelectedAuthorizationDate = null;
            DisplayAddAuthorizationDate = false;
            Validate();

            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Clearing Inactive revalidates through its setter, and the ward can be inactivated again.
        /// </summary>
        private void OnReactivateWard()
        {
            Inactive = false;
            CanInactivateWard = true;
        }

        #endregion

        /// <summary>
        /// CanInactivateWard is derived from Inactive, so the loaded value of Inactive must be in
        /// place before this runs; tracking on the child and on this view model starts here as
        /// well.
        /// </summary>
        public override void Initialize(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            CanInactivateWard = !Inactive;
            AuthorizationDateViewModel.BeginTracking();
            BeginDirtyTracking();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        /// <summary>
        /// Returns CrudManager's AddedModels as an untyped IList; its entries are AuthorizationDate
        /// objects, as the casts in the save method assume.
        /// </summary>
        public System.Collections.IList GetNewAuthorizationDates()
        {
            return CrudManager.AddedModels;
        }

        /// <summary>
        /// Returns CrudManager's UpdatedModels, filled by AddOrUpdateModel during saves, for the
        /// caller to persist.
        /// </summary>
        public System.Collections.IList GetUpdatedAuthorizationDates()
        {
            return CrudManager.UpdatedModels;
        }
    }
}
