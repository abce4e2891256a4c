/*
 * Keeps the list of room-beds assigned to one ward, and records which beds were added and removed
 * in CrudManager, which GetNewRoomBeds and GetRemovedRoomBeds return. Add opens an add step where
 * a bed is picked into SelectedAddBed, and Save commits it to RoomBedsList. Remove asks for
 * confirmation through Parent.ConfirmationRequest and then moves the selected bed into the removed
 * set. RoomBedsList and Parent must be assigned before Save or Remove runs, since both use them
 * without a null check. The validator only requires a selection while the add step is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FluentValidation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common;
using Brinotec.Modules.Adt.Resources;
using Brinotec.Modules.Adt.Shared.Models;
namespace Brinotec.Modules.Adt.ViewModels
{
    public partial class RoombedWardConfigurationViewModel : EditViewModel
    {
        /// <summary>
        /// Pending changes for the ward, kept as two lists. Remove takes a bed out of the added
        /// list and Save takes it out of the removed list, so a bed is not left in both.
        /// </summary>
        protected ModelCrudManager<long> CrudManager;
        private ObservableCollection<RoomBed> roomBedsList;
        private RoomBed selectedRoomBed;
        private bool displayAddRoomBed;
        private bool canRemoveBedFromWard;
        private string wardId;
        private ObservableCollection<RoomBed> roombedSearchResults;
        private RoomBed selectedAddBed;

        public WardConfigurationEditViewModel Parent { get; set; }

        public RoombedWardConfigurationViewModel()
        {
            Validator = new RoombedWardConfigurationViewModelValidator();
            CrudManager = new ModelCrudManager<long>();
            RoombedSearchResults = new ObservableCollection<RoomBed>();
            RoomBedSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnRoomBedSearch);
            AddBedToWardCommand = new DelegateCommand(OnAddBedToWard);
            RemoveBedFromWardCommand = new DelegateCommand(OnRemoveBedFromWard);
            SaveBedToWardCommand = new DelegateCommand(OnSaveBedToWard, CanSaveBedToWard);
            CancelAddBedToWardCommand = new DelegateCommand(OnCancelAddBedToWard);
            DisplayAddRoomBed = false;
            CanRemoveBedFromWard = false;
        }

        #region Databound Properties

        public ObservableCollection<RoomBed> RoomBedsList
        {
            get
            {
                return roomBedsList;
            }
            set
            {
                roomBedsList = value;
                RaisePropertyChanged(() => RoomBedsList);
            }
        }

        public RoomBed SelectedRoomBed
        {
            get
            {
                return selectedRoomBed;
            }
            set
            {
                selectedRoomBed = value;
                RaisePropertyChanged(() => SelectedRoomBed);
                // Remove is enabled exactly while a bed is selected, including the blank RoomBed
                // placed here by OnAddBedToWard.
                CanRemoveBedFromWard = value != null;
            }
        }

        public bool DisplayAddRoomBed
        {
            get
            {
                return displayAddRoomBed;
            }
            set
            {
                displayAddRoomBed = value;
                RaisePropertyChanged(() => DisplayAddRoomBed);
            }
        }

        public bool CanRemoveBedFromWard
        {
            get
            {
                return canRemoveBedFromWard;
            }
            set
            {
                canRemoveBedFromWard = value;
                RaisePropertyChanged(() => CanRemoveBedFromWard);
            }
        }

        public string WardId
        {
            get
            {
                return wardId;
            }
            set
            {
                wardId = value;
                RaisePropertyChanged(() => WardId);
            }
        }

        public bool Dirty { get { return IsDirty; } }

        public bool Valid { get { return Validate(); } }

        #endregion

        #region Auto completes

        public ObservableCollection<RoomBed> RoombedSearchResults
        {
            get
            {
                return roombedSearchResults;
            }
            set
            {
                roombedSearchResults = value;
                RaisePropertyChanged(() => RoombedSearchResults);
            }
        }

        public RoomBed SelectedAddBed
        {
            get
            {
                return selectedAddBed;
            }
            set
            {
                selectedAddBed = value;
                RaisePropertyChanged(() => SelectedAddBed);
                // Clearing or setting the pick re-runs validation and re-queries CanSaveBedToWard,
                // so Save is disabled again after it sets this to null.
                Validate();
                ((DelegateCommand)SaveBedToWardCommand).RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Comamnds

        public ICommand RoomBedSearchCommand { get; private set; }
        public ICommand AddBedToWardCommand { get; private set; }
        public ICommand RemoveBedFromWardCommand { get; private set; }
        public ICommand SaveBedToWardCommand { get; private set; }
        public ICommand CancelAddBedToWardCommand { get; private set; }

        #endregion

        #region Button Event Handlers


        private void OnAddBedToWard()
        {
            // A new blank RoomBed makes SelectedRoomBed non-null, so the validator's required rule
            // passes as soon as the add step opens.
            SelectedRoomBed = new RoomBed();
            DisplayAddRoomBed = true;
        }

        private void OnRemoveBedFromWard()
        {
            // Guards against the command firing with no selection, because the command itself has
            // no CanExecute.
            if (SelectedRoomBed == null || !CanRemoveBedFromWard) return;

            var prompt = new Confirmation()
            {
                Title = "Remove Bed from Ward",
                Content =
                    "Are you sure you would like to remove " + SelectedRoomBed.Name + "?"
            };
            Parent.ConfirmationRequest.Raise(prompt, (confirmation) =>
            {
                if (!confirmation.Confirmed) return;

                // A bed that was added in this session and not yet saved is taken out of the added
                // list, so it is not reported as new.
                if (CrudManager.AddedModels.Contains(SelectedRoomBed))
                {
                    CrudManager.AddedModels.Remove(SelectedRoomBed);
                }

                // Contains uses item equality here, while Save matches by ID, so the removed list
                // holds at most one entry for the same instance.
                if (!CrudManager.RemovedModels.Contains(SelectedRoomBed))
                {
                    CrudManager.RemovedModels.Add(SelectedRoomBed);
                }

                if (RoomBedsList.Contains(SelectedRoomBed))
                {
                    var index = RoomBedsList.IndexOf(SelectedRoomBed);
                    RoomBedsList.RemoveAt(index);
                    // After the item is removed, the list is rebuilt as a new collection, so
                    // RoomBedsList raises its own change notification as well as the item removal.
                    var list = RoomBedsList.ToList();
                    RoomBedsList = new ObservableCollection<RoomBed>(list);
                }

                SelectedRoomBed = null;
                Validate();
            });
        }

        private void OnSaveBedToWard()
        {
            // Save needs the add step to be open; the command's CanExecute also requires
            // SelectedAddBed.
            if (!DisplayAddRoomBed || SelectedRoomBed == null) return;

            // Re-adding a bed with an ID that is waiting to be removed cancels that removal.
            // Example: remove bed ID 7, then add ID 7 again, and the removed list no longer holds
            // ID 7.
            var pendingRemoval = CrudManager.RemovedModels.FirstOrDefault(x => x.ID == SelectedAddBed.ID);
            if (pendingRemoval != null)
            {
                CrudManager.RemovedModels.Remove(pendingRemoval);
            }

            if (!CrudManager.AddedModels.Any(x => x.ID == SelectedAddBed.ID))
            {
                CrudManager.AddedModels.Add(SelectedAddBed);
            }

            // Matching by ID keeps a bed that is already shown from appearing twice in the list.
            if (!RoomBedsList.Any(x => x.ID == SelectedAddBed.ID))
            {
                RoomBedsList.Add(SelectedAddBed);
                Validate();
            }
            
            // Closing the add step and putting focus back on the default control.
            SelectedAddBed = null;
            DisplayAddRoomBed = false;
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        private bool CanSaveBedToWard()
        {
            return SelectedAddBed != null;
        }

        private void OnCancelAddBedToWard()
        {
            // Cancel does nothing unless the add step is open. Otherwise it drops the search
            // results and both selections, including the blank bed from OnAddBedToWard.
            if (!DisplayAddRoomBed) return;

            RoombedSearchResults.Clear();
            SelectedRoomBed = null;
            SelectedAddBed = null;
            DisplayAddRoomBed = false;
        }

        #endregion


        public override void Initialize(NavigationContext navigationContext)
        {
            // Dirty tracking starts here, so Dirty reflects changes made after Initialize.
            // RoomBedsList is not loaded here and must be assigned by the caller.
            BeginDirtyTracking();
            SetSecondaryFocus = false;
            SetDefaultFocus = true;
        }

        public List<Model<long>> GetNewRoomBeds()
        {
            return CrudManager.AddedModels;
        }

        public List<Model<long>> GetRemovedRoomBeds()
        {
            return CrudManager.RemovedModels;
        }
    }

    public class RoombedWardConfigurationViewModelValidator : AbstractValidator<RoombedWardConfigurationViewModel>
    {
        public RoombedWardConfigurationViewModelValidator()
        {
            // Room-Bed is required only while DisplayAddRoomBed is true. Outside the add step, a
            // null SelectedRoomBed passes validation.
            RuleFor(x => x.SelectedRoomBed).NotEmpty().When(viewModel => viewModel.DisplayAddRoomBed).WithMessage(ValidationResources.RequiredField).NotNull().When(viewModel => viewModel.DisplayAddRoomBed).WithMessage(ValidationResources.RequiredField).WithName("Room-Bed");
        }

    }
}
