using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using AutoMapper;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Brinotec.Client.Infrastructure;
using Brinotec.Client.Infrastructure.Commands;
using Brinotec.Client.Infrastructure.Events;
using Brinotec.Client.Infrastructure.Services;
using Brinotec.Client.Infrastructure.ViewModel;
using Brinotec.Common.Messages;
using Brinotec.Common.Models;
using Brinotec.Modules.Adt.Events;
using Brinotec.Modules.Adt.Messages;
using Brinotec.Modules.Adt.Model;
using Brinotec.Modules.Adt.Shared.Models;
using Brinotec.Modules.Adt.Views;
using Brinotec.Client.Infrastructure.Extensions;
using FluentValidation;
using Brinotec.Modules.Adt.Resources;
using System.Reactive.Linq;

namespace Brinotec.Modules.Adt.ViewModels
{
    /// <summary>
    /// The view model for the room-bed configuration screen.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RoombedConfigurationEditViewModel : ConfigurationItemEditViewModel
    {
        #region Members/Events/Constructor

        /// <summary>
        /// CRUD Manager handles any wards which can assign that are added or removed, they will be added or removed from these collections and the server will
        /// perform the CRUD operations based upon what's in there.
        /// </summary>
        protected ModelCrudManager<string> CrudManager;

        /// <summary>
        /// Event used for clearing last search on ward autocomplete
        /// </summary>
        public event EventHandler RequestClearLastSearch = (s, e) => { };

        /// <summary>
        /// Constructor
        /// </summary>
        public RoombedConfigurationEditViewModel()
        {
            this.Validator = new RoombedConfigurationEditViewModelValidator();
            this.CrudManager = new ModelCrudManager<string>();

            this.AddWardCommand = new DelegateCommand(OnAddWard);
            this.RemoveWardCommand = new DelegateCommand(OnRemoveWard);
            this.CancelAddWardCommand = new DelegateCommand(OnCancelAddWard);
            this.SaveNewWardCommand = new DelegateCommand(OnSaveNewWardCommand);
            this.WardSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnWardSearch);
            this.RoomBedDescriptionSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(OnRoomBedDescriptionSearch);
            this.InactivateBedCommand = new DelegateCommand(OnInactivateBed, CanExecuteInactivateBed);
            this.ReactivateBedCommand = new DelegateCommand(OnReactivateBed, CanExecuteReactivateBed);

            this.WardSearchResults = new ObservableCollection<WardLocation>();
            this.RoomBedDescriptionSearchResults = new ObservableCollection<RoomBedDescription>();
            this.WardsWhichCanAssignList = new ObservableCollection<WardsWhichCanAssign>();
            this.OutOfServiceDates = new List<OutOfServiceDate>();
            // These ID lists are the ones mapped into the create and change requests. They are
            // filled from CrudManager only at save time.
            this.WardsWhichCanAssign = new List<string>();
            this.RemovedWardsWhichCanAssign = new List<string>();

            this.BulkBedsViewModel = new RoombedConfigurationBulkBedsViewModel();

            // All display and permission flags start false. Initialize sets them from the
            // navigation parameters and the action catalog.
            this.DisplayBulkConfiguration = false;
            this.CanEditRoomBed = false;
            this.CanRemoveWard = false;
            this.DisplayAddRemoveWard = false;
        } 
        #endregion


        /// <summary>
        /// Lookup Model for bed descriptions
        /// </summary>
        public ObservableCollection<ReferenceData> DescriptionList
        {
            get { return this.descriptionList; }
            set
            {
                this.descriptionList = value;
                this.RaisePropertyChanged(() => this.DescriptionList);
            }
        }
        private ObservableCollection<ReferenceData> descriptionList;

        /// <summary>
        /// Ward's which can assign this <see cref="RoomBed"/>
        /// </summary>
        public ObservableCollection<WardsWhichCanAssign> WardsWhichCanAssignList
        {
            get { return wardsWhichCanAssignList; }
            set
            {
                this.wardsWhichCanAssignList = value;
                this.RaisePropertyChanged(() => this.WardsWhichCanAssignList);
            }
        }
        private ObservableCollection<WardsWhichCanAssign> wardsWhichCanAssignList;

        /// <summary>
        /// The Dates at which the current roombed out of service dates.
        /// </summary>
        public List<OutOfServiceDate> OutOfServiceDates
        {
            get { return this.outOfServiceDates; }
            set
            {
                outOfServiceDates = value;
                this.RaisePropertyChanged(() => this.OutOfServiceDates);
            }
        }
        private List<OutOfServiceDate> outOfServiceDates;

        /// <summary>
        /// Dynamic property of name used on title pane of view
        /// </summary>
        public string RoombedName
        {
            get { return this.roombedName; }
            set
            {
                this.roombedName = value;
                this.RaisePropertyChanged(() => this.RoombedName);
            }
        }
        private string roombedName;

        /// <summary>
        /// Flag for whether this is a new room bed or modifying an existing one.
        /// </summary>
        public bool IsNewRoomBed
        {
            get { return this.isNewRoomBed; }
            set
            {
                this.isNewRoomBed = value;
                this.RaisePropertyChanged(() => this.IsNewRoomBed);
            }
        }
        private bool isNewRoomBed;

        /// <summary>
        /// Dynamic Flag for determining whether we enable the inactivate bed button or the reactivate bed button
        /// </summary>
        public bool CanInactivateBed
        {
            get { return this.canInactivateBed; }
            set
            {
                this.canInactivateBed = value;
                this.RaisePropertyChanged(() => this.CanInactivateBed);
            }
        }
        private bool canInactivateBed;

        /// <summary>
        /// Stores whether the logged user can edit <see cref="RoomBed"/>'s
        /// </summary>
        public bool CanEditRoomBed
        {
            get { return this.canEditRoomBed; }
            set
            {
                this.canEditRoomBed = value;
                this.RaisePropertyChanged(() => this.CanEditRoomBed);
            }
        }
        private bool canEditRoomBed;

        /// <summary>
        /// Stores whether the logged user can modify the <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        public bool CanRemoveWard
        {
            get { return this.canRemoveWard; }
            set
            {
                this.canRemoveWard = value;
                this.RaisePropertyChanged(() => this.CanRemoveWard);
            }
        }
        private bool canRemoveWard;

        /// <summary>
        /// Display flag used for add/remove <see cref="WardsWhichCanAssign"/> bar
        /// </summary>
        public bool DisplayAddRemoveWard
        {
            get { return this.displayAddRemoveWard; }
            set
            {
                this.displayAddRemoveWard = value;
                this.RaisePropertyChanged(() => this.DisplayAddRemoveWard);
            }
        }
        private bool displayAddRemoveWard;
        /// <summary>
        /// This view model wraps the original RoomBed screen, which has extra components attached to it for bulk configuration.
        /// <remarks>
        /// Therefore the first view shown to the user can be toggled between the standard room bed config or the bulk bed config.
        /// </remarks>
        /// </summary>
        public bool DisplayBulkConfiguration
        {
            get { return this.displayBulkConfiguration; }
            set
            {
                this.displayBulkConfiguration = value;
                this.RaisePropertyChanged(() => this.DisplayBulkConfiguration);
            }
        }
        private bool displayBulkConfiguration;

        /// <summary>
        /// Flag for whether this <see cref="RoomBed"/> is out of service, used for dynamic logic purposes
        /// </summary>
        public bool CurrentlyOutOfService
        {
            get { return this.currentlyOutOfService; }
            set
            {
                this.currentlyOutOfService = value;
                this.RaisePropertyChanged(() => this.CurrentlyOutOfService);
                this.InactivateBedCommand.RaiseCanExecuteChanged();
                this.ReactivateBedCommand.RaiseCanExecuteChanged();
            }
        }
        private bool currentlyOutOfService;

        /// <summary>
        /// This view is wrapped by another view which allows the user to toggle the display between the room bed config or the bulk bed config.
        /// <remarks>
        /// When the user needs to add multiple <see cref="RoomBed"/>'s within the ward clicking the "Bulk" button toggles the display.
        /// </remarks>
        /// </summary>
        public RoombedConfigurationBulkBedsViewModel BulkBedsViewModel
        {
            get { return this.bulkBedsViewModel; }
            set
            {
                this.bulkBedsViewModel = value;
                this.RaisePropertyChanged(() => this.BulkBedsViewModel);
            }
        }
        private RoombedConfigurationBulkBedsViewModel bulkBedsViewModel;

        #region Properties of view which require binding

        /// <summary>
        /// Bound to view
        /// </summary>
        public WardsWhichCanAssign SelectedWardWhichCanAssign
        {
            get { return this.selectedWardWhichCanAssign; }
            set
            {
                this.selectedWardWhichCanAssign = value;
                this.RaisePropertyChanged(() => this.SelectedWardWhichCanAssign);
                // Remove is allowed only while a ward row is selected.
                CanRemoveWard = (selectedWardWhichCanAssign != null);
            }
        }
        private WardsWhichCanAssign selectedWardWhichCanAssign;

        /// <summary>
        /// Generic setter for configuration view, sets note properties necessary for screen display
        /// </summary>
        private RoomBed RoomBed
        {
            set
            {
                // The setter is write-only and ignores null, so a missing bed leaves the current
                // field values unchanged.
                if (value == null)
                    return;

                RoomBedId = value.ID.ToString();
                RoombedName = value.Name;
                // RoombedName feeds the title and Name feeds the editable field. Both start with
                // the same value so the title does not follow unsaved edits.
                Name = value.Name;
                DescriptionId = value.Description != null ? value.Description.Id : null;
                // Setting SelectedRoomBedDescription also writes DescriptionId through its setter,
                // so DescriptionId is effectively assigned twice with the same value.
                SelectedRoomBedDescription = value.Description != null ? value.Description : null;
                BedPhone = value.BedPhone;
                CurrentlyOutOfService = value.CurrentlyOutOfService;
                OutOfServiceDates = value.OutOfServiceDates;
            }
        }
        #endregion
        #region AddWardCommands
        /// <summary>
        /// Command to display the <see cref="WardsWhichCanAssign"/> auto complete search 
        /// </summary>
        public DelegateCommand AddWardCommand { get; private set; }

        /// <summary>
        /// Removes the selected <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        public DelegateCommand RemoveWardCommand { get; private set; }

        /// <summary>
        /// Cancels the add ward bar displayed, user has the ability to cancel adding <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        public DelegateCommand CancelAddWardCommand { get; private set; }

        /// <summary>
        /// Saves the new <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        public DelegateCommand SaveNewWardCommand { get; private set; }

        /// <summary>
        /// Displays the remove bed popup
        /// </summary>
        public DelegateCommand InactivateBedCommand { get; private set; }

        /// <summary>
        /// Displays the activate bed popup
        /// </summary>
        public DelegateCommand ReactivateBedCommand { get; private set; }

        /// <summary>
        /// Handles adding <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        private void OnAddWard()
        {
            // Users without the edit action cannot open the add-ward bar.
            if (!CanEditRoomBed)
                return;

            //Display autocomplete search and auto complete on ward description combobox
            this.DisplayAddRemoveWard = true;
        }

        /// <summary>
        /// Removes <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/> from the list and the list used by the ViewModel for removal
        /// </summary>
        private void OnRemoveWard()
        {
            // Both checks are needed because the command has no CanExecute predicate and can fire
            // with no selection.
            if(SelectedWardWhichCanAssign == null || !CanRemoveWard)
                return;
            
            ConfirmationRequest.Raise(new Confirmation {Title = "Remove Ward Which Can Assign", Content = "Are you sure you would like to remove " + SelectedWardWhichCanAssign.Ward.Name + "?"}, confirmation =>
                {
                    if (!confirmation.Confirmed)
                        return;

                    // A ward added during this session and then removed is dropped from the
                    // pending additions. It is also recorded as removed, so it ends up only in
                    // RemovedModels, and at most once.
                    if (this.CrudManager.AddedModels.Contains(SelectedWardWhichCanAssign))
                        this.CrudManager.AddedModels.Remove(SelectedWardWhichCanAssign);

                    if(!this.CrudManager.RemovedModels.Contains(SelectedWardWhichCanAssign))
                        this.CrudManager.RemovedModels.Add(SelectedWardWhichCanAssign);
                    

                    if (WardsWhichCanAssignList.Contains(SelectedWardWhichCanAssign))
                    {
                        int removeIndex = WardsWhichCanAssignList.IndexOf(SelectedWardWhichCanAssign);
                        WardsWhichCanAssignList.RemoveAt(removeIndex);
                        var temp = WardsWhichCanAssignList.ToList();
                        // Assigning a fresh collection raises the WardsWhichCanAssignList property
                        // change, so bindings see a new instance rather than relying only on the
                        // item-removed notification.
                        this.WardsWhichCanAssignList = new ObservableCollection<WardsWhichCanAssign>(temp);
                    }
                    // Clearing the selection also sets CanRemoveWard to false through the property
                    // setter, which blocks a second removal until another ward is chosen.
                    SelectedWardWhichCanAssign = null;
                    this.Validate();
                });
        }

        /// <summary>
        /// Handles canceling of adding <see cref="WardsWhichCanAssign"/> for this <see cref="RoomBed"/>
        /// </summary>
        private void OnCancelAddWard()
        {
            //Validate prevents click since <see cref="DisplayAddRemoveWard"/> should be false
            if (!DisplayAddRemoveWard)
                return;

            SelectedWardWhichCanAssign = null;
            this.WardSearchResults.Clear();
            SelectedAddWard = null;
            this.DisplayAddRemoveWard = false;

            // As on save, the view is told to clear the autocomplete text so a cancelled search is
            // not shown again.
            RequestClearLastSearch(this, new EventArgs());
        }

        /// <summary>
        /// Handles saving of the ward for the <see cref="WardsWhichCanAssign"/> for the this <see cref="RoomBed"/>
        /// </summary>
        private void OnSaveNewWardCommand()
        {
            if (!DisplayAddRemoveWard)
                return;

            if (SelectedAddWard == null)
                return;

            // The entry's ID is the ward's ID as text. That is the key used below to avoid queuing
            // the same ward twice for addition.
            var newWardWhichCanAssign = new WardsWhichCanAssign
                {
                    ID = SelectedAddWard.ID.ToString(),
                    Ward = SelectedAddWard,
                };

            // The bed ID is attached only when it parses as a long. For a new bed it stays unset,
            // because the bed does not exist yet.
            if (!string.IsNullOrWhiteSpace(RoomBedId) && long.TryParse(RoomBedId, out long id))
                newWardWhichCanAssign.RoomBed = id;

            //Update CRUD manager
            if (!CrudManager.AddedModels.Any(x => x.ID == newWardWhichCanAssign.ID.ToString()))
                CrudManager.AddedModels.Add(newWardWhichCanAssign);

            //update wards which can assign
            if (!WardsWhichCanAssignList.Any(x => x.Ward.ID == SelectedAddWard.ID))
            {
                WardsWhichCanAssignList.Add(newWardWhichCanAssign);
                this.Validate();
            }
            SelectedAddWard = null;
            DisplayAddRemoveWard = false;
            SetSecondaryFocus = false;
            SetDefaultFocus = true;

            // This tells the view to clear the autocomplete's last search text, so reopening the
            // add bar starts empty.
            RequestClearLastSearch(this, new EventArgs());
        }

        /// <summary>
        /// Display state for inactivate button
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteInactivateBed()
        {
           // Inactivate and reactivate are mutually exclusive: exactly one is executable,
           // depending on CurrentlyOutOfService.
           return !CurrentlyOutOfService;
        }

        /// <summary>
        /// Opens the inactivate bed popup
        /// </summary>
        private void OnInactivateBed()
        {
            if (IsNewRoomBed)
                return;

            // The IsNewRoomBed guard above ensures RoomBedId was supplied on navigation.
            // long.Parse throws if that value is not numeric.
            var inactivateBedWrapper =
                new BedWrapper
                {
                    RoomBedId = long.Parse(RoomBedId),
                    OutOfServiceDates = OutOfServiceDates,
                    Name = Name,
                };
            PopupUseCaseService.OpenChildUseCase<InactivateBedView>("InactivateBedView",
                inactivateBedWrapper);
        }

        /// <summary>
        /// Display state for reactivate button
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteReactivateBed()
        {
            return CurrentlyOutOfService;
        }

        /// <summary>
        /// Opens the reactivate bed popup
        /// </summary>
        private void OnReactivateBed()
        {
            if (IsNewRoomBed)
                return;

            // This builds the same wrapper as inactivation, and the same precondition applies:
            // RoomBedId must parse as a long.
            var inactivateBedWrapper =
                new BedWrapper
                {
                    RoomBedId = long.Parse(RoomBedId),
                    OutOfServiceDates = OutOfServiceDates,
                    Name = Name,
                };
            PopupUseCaseService.OpenChildUseCase<ReactivateBedView>("ReactivateBedView",
                inactivateBedWrapper);
        }
        #endregion

        #region WardSearchAutoComplete
        /// <summary>
        /// Results used for room bed configuration ward auto complete search
        /// </summary>
        public ObservableCollection<WardLocation> WardSearchResults
        {
            get { return this.wardSearchResults; }
            set
            {
                this.wardSearchResults = value;
                this.RaisePropertyChanged(() => this.WardSearchResults);
            }
        }
        private ObservableCollection<WardLocation> wardSearchResults;

        /// <summary>
        /// Command to search for <see cref="WardLocation"/>'s
        /// </summary>
        public DelegateCommand<AutoCompleteSearchCommandArgs> WardSearchCommand { get; private set; }

        /// <summary>
        /// Ward selected from the search results we want to place in the combo box so that the user may click save
        /// </summary>
        public WardLocation SelectedAddWard
        {
            get { return this.selectedAddWard; }
            set
            {
                this.selectedAddWard = value;
                this.RaisePropertyChanged(() => this.SelectedAddWard);
            }
        }
        private WardLocation selectedAddWard;
        #endregion

        #region Description AutoComplete Search
        /// <summary>
        /// Results used for room bed description auto complete search
        /// </summary>
        public ObservableCollection<RoomBedDescription> RoomBedDescriptionSearchResults
        {
            get { return this.roomBedDescriptionSearchResults; }
            set
            {
                this.roomBedDescriptionSearchResults = value;
                this.RaisePropertyChanged(() => this.RoomBedDescriptionSearchResults);
            }
        }
        private ObservableCollection<RoomBedDescription> roomBedDescriptionSearchResults;

        /// <summary>
        /// Room bed description's selected via search
        /// </summary>
        public RoomBedDescription SelectedRoomBedDescription
        {
            get { return this.selectedRoomBedDescription; }
            set
            {
                this.selectedRoomBedDescription = value;
                // This keeps DescriptionId, the value that is mapped into requests, in step with
                // the autocomplete selection. A null selection clears it.
                this.DescriptionId = value != null ? value.Id : null;
                this.RaisePropertyChanged(() => this.SelectedRoomBedDescription);
            }
        }
        private RoomBedDescription selectedRoomBedDescription;

        /// <summary>
        /// Command to search for <see cref="RoomBedDescription"/>'s
        /// </summary>
        public DelegateCommand<AutoCompleteSearchCommandArgs> RoomBedDescriptionSearchCommand { get; private set; }
        #endregion

        /// <summary>
        /// Returns view title.
        /// </summary>
        public override string ToString()
        {
            return "Room-Bed Configuration";
        }

        /// <summary>
        /// Initializes the data for the view.
        /// </summary>
        public override void Initialize(NavigationContext navigationContext)
        {
            //Shared for new/existing to prevent clicks
            this.IsBusy = true;
            if (!this.Validate())
                return;

            // Two independent loads run for an existing bed. Whichever finishes second clears
            // IsBusy, starts dirty tracking and moves focus. Without both flags, tracking could
            // start before the other load had written its values, and the loaded data would count
            // as user edits.
            var wardObsComplete = false;
            var mainObsComplete = false;

            base.Initialize(navigationContext);

            this.RoomBedId = navigationContext.Parameters["RoomBedId"];
            var roomBeds = navigationContext.Parameters["BulkRoomBeds"];

            //First determine if we are displaying the bulk configuration view instead of the normal one
            if (!string.IsNullOrWhiteSpace(roomBeds))
            {
                // Convert.ToBoolean accepts only "True"/"False" text, case-insensitive. Any other
                // non-blank value throws a FormatException instead of being treated as false.
                if(Convert.ToBoolean(roomBeds))
                    this.DisplayBulkConfiguration = true;
            }

            //check to see if logged in user can edit configuration
            this.CanEditRoomBed = ActionCatalog.CanExecute("CanEditWardConfigurationAction");

            //Decide whether we have and existing room bed or we're creating a new one
            if (!string.IsNullOrWhiteSpace(RoomBedId))
            {
                //determine if we have new or existing room bed
                IsNewRoomBed = false;

                // This only builds the query for the bed. It is consumed by the CombineLatest
                // subscription below together with the description list.
                var beds = DataQueryService.GetDataItem<RoomBed>("RoomBed", this.RoomBedId, true, 5);

                DataQueryService.GetDataItems<WardsWhichCanAssign>("WardsWhichCanAssign", this.RoomBedId).Buffered(500).Subscribe(wards =>
                    {
                        // Each emission replaces the whole collection rather than appending, so
                        // the list shows only the latest batch received.
                        WardsWhichCanAssignList = new ObservableCollection<WardsWhichCanAssign>(wards);
                        
                    }, () =>
                        {
                            // The ward load marks itself done and finishes setup only if the
                            // bed/description load has already completed. Otherwise it leaves the
                            // final step to that load.
                            wardObsComplete = true;
                            if (mainObsComplete)
                            {
                                this.IsBusy = false;
                                this.BeginDirtyTracking();
                                this.SetSecondaryFocus = false;
                                this.SetDefaultFocus = true;
                            }
                        });
                
                // CombineLatest emits only once both the description list and the bed have each
                // produced a value. Its completion fires only after both sources complete, which
                // is why it sets mainObsComplete.
                Observable.CombineLatest(new IObservable<object>[] { Ref.RoomBedDescription, beds }).Subscribe(xlist =>
                    {
                        // The element order matches the array passed to CombineLatest: index 0 is
                        // the description reference data and index 1 is the bed. Reordering the
                        // sources would require swapping these indexes.
                        DescriptionList = new ObservableCollection<ReferenceData>(xlist[0] as List<ReferenceData>);
                        RoomBed = xlist[1] as RoomBed;
                    }, () =>
                    {
                        // This is the mirror of the ward completion handler. Keep the two blocks
                        // identical so setup behaves the same whichever load ends last.
                        mainObsComplete = true;
                        if (wardObsComplete)
                        {
                            this.IsBusy = false;
                            this.BeginDirtyTracking();
                            this.SetSecondaryFocus = false;
                            this.SetDefaultFocus = true;
                        }
                    });
            }
            else
            {
                //determine if we have new or existing room bed
                IsNewRoomBed = true;

                Ref.RoomBedDescription.Subscribe(x => DescriptionList = new ObservableCollection<ReferenceData>(x),
                    () =>
                    {

                        // The bulk view model gets the query service and descriptions only after
                        // the description list has completed, so it never starts with a partial
                        // list. Tracking starts only when the bulk view is the one displayed.
                        this.BulkBedsViewModel.DataQueryService = this.DataQueryService;
                        this.BulkBedsViewModel.DescriptionList = this.DescriptionList.ToList();
                        if(DisplayBulkConfiguration)
                            this.BulkBedsViewModel.BeginTracking();
                        this.IsBusy = false;
                        this.BeginDirtyTracking();
                        this.SetSecondaryFocus = false;
                        this.SetDefaultFocus = true;
                    });
            }
        }

        /// <summary>
        /// Occurs after the save command has successfully executed.
        /// </summary>
        /// <param name="obj"></param>
        protected override void ExecuteDefaultCommand(object obj)
        {
            this.IsBusy = true;
            base.ExecuteDefaultCommand(obj);

            List<IMessage> messages = new List<IMessage>();

            //determine whether to edit or create <see cref="RoomBed"/>
            if (!DisplayBulkConfiguration)
            {
                //no dirty tracking, no need to waste server effort
                if (!IsDirty)
                {
                    KeepAlive = false;
                    this.IsBusy = false;
                    GoBack();
                    return;
                }
                if (!this.Validate())
                {
                    this.IsBusy = false;
                    return;
                }

                //new room bed
                if (IsNewRoomBed)
                {
                    var req = new CreateRoomBed();
                    this.WardsWhichCanAssign.Clear();

                    // The ID lists must be filled before Mapper.Map, because the mapping reads
                    // this view model's public properties, including WardsWhichCanAssign, into the
                    // request.
                    foreach (WardsWhichCanAssign ward in CrudManager.AddedModels)
                    {
                        this.WardsWhichCanAssign.Add(ward.ID);
                    }
                    Mapper.Map(this, req);
                    messages.Add(req);
                }

                //updating room bed
                else
                {
                    var req = new ChangeRoomBed();
                    WardsWhichCanAssign.Clear();
                    RemovedWardsWhichCanAssign.Clear();

                    foreach (WardsWhichCanAssign ward in CrudManager.AddedModels)
                    {
                        WardsWhichCanAssign.Add(ward.ID);
                    }

                    // Removal IDs are sent only on change. A new bed has no stored wards to
                    // remove.
                    foreach (WardsWhichCanAssign ward in CrudManager.RemovedModels)
                    {
                        RemovedWardsWhichCanAssign.Add(ward.ID);
                    }

                    Mapper.Map(this, req);
                    messages.Add(req);
                }
            }

            //check to see if bulk is dirty
            else
            {
                // Bulk mode uses the bulk view model's own dirty and valid flags instead of this
                // view model's tracking and validator.
                if (!BulkBedsViewModel.Dirty)
                {
                    KeepAlive = false;
                    this.IsBusy = false;
                    GoBack();
                    return;
                }
                if (!this.BulkBedsViewModel.IsValid)
                {
                    this.IsBusy = false;
                    return;
                }
                var req = new CreateRoomBedBulk();
                Mapper.Map(BulkBedsViewModel, req);
                messages.Add(req);
            }

            MessageService.Execute(messages.ToArray()).Subscribe(res =>
                {
                    // Only the first response is inspected. Each path above adds exactly one
                    // message.
                    if (res[0].ResponseType == ResponseType.Success)
                    {
                        // An existing bed is identified by its own ID. A new bed, whose RoomBedId
                        // is empty, takes the ID returned by the server. In bulk mode RoomBedId is
                        // also empty, so the first response's EntityId is used.
                        EventAggregator.Publish(new RoombedConfigurationChangedEvent(!string.IsNullOrWhiteSpace(RoomBedId) ? RoomBedId : res[0].EntityId));
                        KeepAlive = false;
                        GoBack();
                    }
                    else
                    {
                        var errorCode = res[0].ResponseCode;
                        // The server's response code is used as the resource key for the error
                        // text.
                        this.RaiseErrorNotification(this.ToString(), AdtErrorStrings.ResourceManager.GetString(errorCode));
                    }
                    // IsBusy is cleared on both success and error. It is cleared only when a
                    // response arrives.
                    this.IsBusy = false;
                });
        }

        /// <summary>
        /// Subscribe to <see cref="RoombedActivationChangedEvent"/> to check if we need to update the screen with out of service info.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // This subscribes on every navigation to the screen, so the screen can reload the bed
            // when the inactivate/reactivate popup reports a change.
            EventAggregator.Subscribe<RoombedActivationChangedEvent>(this.OnRoombedActivationChanged);
        }

        /// <summary>
        /// Handles the cancel command
        /// <remarks>
        /// sends the user back to the configuration search view.
        /// </remarks>
        /// </summary>
        protected override void ExecuteCancelCommand()
        {
            //confirm cancel intentions
            if (IsDirty || BulkBedsViewModel.Dirty)
                ConfirmationRequest.Raise(ConfirmationItem, conf =>
                {
                    if (!conf.Confirmed)
                        return;

                    KeepAlive = false;
                    GoBack();

                });
            else
            {
                KeepAlive = false;
                GoBack();
            }
        }

        /// <summary>
        /// Reloads the room bed -- called if we have removed or readded a roombed to refresh the "OutOfService" flag
        /// </summary>
        /// <param name="arg"></param>
        public void OnRoombedActivationChanged(RoombedActivationChangedEvent arg)
        {
            // The IDs are compared as text because RoomBedId is held as a string. An event for
            // another bed is ignored.
            if (arg.RoomBedId.ToString() == RoomBedId)
            {
                this.IsBusy = true;
                // Reloading through the RoomBed setter refreshes CurrentlyOutOfService and
                // OutOfServiceDates. IsBusy clears when the query completes.
                this.DataQueryService.GetDataItem<RoomBed>("RoomBed", this.RoomBedId, true, 5).Subscribe(x => this.RoomBed = x, () => this.IsBusy = false);
            }
        }

        #region Message properties

        /// <summary>
        /// Identifier of the message sent to the server
        /// </summary>
        public string MessageId
        {
            get { return this.messageId; }
            set
            {
                this.messageId = value;
                this.RaisePropertyChanged(() => this.MessageId);
                this.Validate();
            }
        }
        private string messageId;

        /// <summary>
        /// Identifier of the <see cref="RoomBed"/> being edited, empty for a new one
        /// </summary>
        public string RoomBedId
        {
            get { return this.roomBedId; }
            set
            {
                this.roomBedId = value;
                this.RaisePropertyChanged(() => this.RoomBedId);
                this.Validate();
            }
        }
        private string roomBedId;

        /// <summary>
        /// Name of the <see cref="RoomBed"/>
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged(() => this.Name);
                this.Validate();
            }
        }
        private string name;

        /// <summary>
        /// Identifier of the selected <see cref="RoomBedDescription"/>
        /// </summary>
        public string DescriptionId
        {
            get { return this.descriptionId; }
            set
            {
                this.descriptionId = value;
                this.RaisePropertyChanged(() => this.DescriptionId);
                this.Validate();
            }
        }
        private string descriptionId;

        /// <summary>
        /// Phone number of the bed
        /// </summary>
        public string BedPhone
        {
            get { return this.bedPhone; }
            set
            {
                this.bedPhone = value;
                this.RaisePropertyChanged(() => this.BedPhone);
                this.Validate();
            }
        }
        private string bedPhone;

        /// <summary>
        /// Date at which the bed goes out of service
        /// </summary>
        public DateTime OutOfServiceDate
        {
            get { return this.outOfServiceDate; }
            set
            {
                this.outOfServiceDate = value;
                this.RaisePropertyChanged(() => this.OutOfServiceDate);
                this.Validate();
            }
        }
        private DateTime outOfServiceDate;

        /// <summary>
        /// Identifier of the reason the bed is out of service
        /// </summary>
        public string OutOfServiceReasonId
        {
            get { return this.outOfServiceReasonId; }
            set
            {
                this.outOfServiceReasonId = value;
                this.RaisePropertyChanged(() => this.OutOfServiceReasonId);
                this.Validate();
            }
        }
        private string outOfServiceReasonId;

        /// <summary>
        /// Comments for the bed
        /// </summary>
        public string Comments
        {
            get { return this.comments; }
            set
            {
                this.comments = value;
                this.RaisePropertyChanged(() => this.Comments);
                this.Validate();
            }
        }
        private string comments;

        /// <summary>
        /// Identifiers of the wards which can assign that were added
        /// </summary>
        public List<string> WardsWhichCanAssign
        {
            get { return this.wardsWhichCanAssign; }
            set
            {
                this.wardsWhichCanAssign = value;
                this.RaisePropertyChanged(() => this.WardsWhichCanAssign);
            }
        }
        private List<string> wardsWhichCanAssign;

        /// <summary>
        /// Identifiers of the wards which can assign that were removed
        /// </summary>
        public List<string> RemovedWardsWhichCanAssign
        {
            get { return this.removedWardsWhichCanAssign; }
            set
            {
                this.removedWardsWhichCanAssign = value;
                this.RaisePropertyChanged(() => this.RemovedWardsWhichCanAssign);
            }
        }
        private List<string> removedWardsWhichCanAssign;

        #endregion
    }
}
