/*
 * Builds the ward beds board from two sources that arrive separately: bed lists fetched per ward
 * and cached in wardBeds, and the current admissions pushed by the admission data provider.
 * LoadBeds fetches the shown wards and turns on admission tracking. Every arrival, filter change
 * or status event ends in BuildGroups, which rebuilds Wards from the cache and the latest
 * admissions without querying again. The bed commands act on a BedWrapper, and their CanExecute
 * checks decide which actions suit a free, out-of-service or occupied bed.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;

    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Client.Infrastructure.Services;
    using Brinotec.Client.Infrastructure.ViewModel;
    using Brinotec.Common.Models;
    using Brinotec.Modules.Adt.Constants;
    using Brinotec.Modules.Adt.Events;
    using Brinotec.Modules.Adt.Model;
    using Brinotec.Modules.Adt.Shared.Models;
    using Brinotec.Modules.Adt.Views;

    /// <summary>
    /// The ward beds board: every bed of the wards picked in the filter (all wards when none is
    /// picked), grouped by ward and room, with the admission that occupies it. Beds are loaded per
    /// ward (GET WardBeds/{ward}); the admissions come from the shared admission provider.
    /// </summary>
    [Export]
    public class AdtBedGridViewModel : AdtViewModelBase
    {
        /// <summary>
        /// Bed lists keyed by ward ID. They are kept across filter changes, so showing an already
        /// loaded ward needs no query; each reload overwrites its entries, and only a division
        /// change clears them.
        /// </summary>
        private readonly Dictionary<long, WardLocationConfiguration> wardBeds = new Dictionary<long, WardLocationConfiguration>();
        /// <summary>
        /// The latest admission list from the provider, never null; beds are matched to it by
        /// CurrentRoomBed ID.
        /// </summary>
        private IList<CurrentInpatientAdmission> admissions = new List<CurrentInpatientAdmission>();
        private ObservableCollection<GroupWrapper> wards;
        private bool showBedCommands;

        public AdtBedGridViewModel()
        {
            Wards = new ObservableCollection<GroupWrapper>();
            // Admitting and inactivating need a free bed that is in service, reactivating needs an
            // out-of-service bed, and every other action needs an occupied bed; a null bed fails
            // every check.
            AdmitPatientCommand = new DelegateCommand<BedWrapper>(ExecuteAdmitPatientCommand, bed => bed != null && bed.AdmissionData == null && !bed.CurrentlyOutOfService);
            TransferWardCommand = new DelegateCommand<BedWrapper>(bed => OpenInpatientPopup<TransferWardView>(bed, "TransferWardView"), IsOccupied);
            TransferBedCommand = new DelegateCommand<BedWrapper>(bed => OpenInpatientPopup<TransferBedView>(bed, "TransferBedView"), IsOccupied);
            TransferProviderCommand = new DelegateCommand<BedWrapper>(bed => OpenInpatientPopup<TransferProviderView>(bed, "TransferProviderView"), IsOccupied);
            TransferTreatingSpecialityCommand = new DelegateCommand<BedWrapper>(bed => OpenInpatientPopup<TransferSpecialtyView>(bed, "TransferSpecialtyView"), IsOccupied);
            DischargePatientCommand = new DelegateCommand<BedWrapper>(bed => OpenInpatientPopup<DischargePatientView>(bed, "DischargePatientView"), IsOccupied);
            InactivateBedCommand = new DelegateCommand<BedWrapper>(bed => PopupUseCaseService.OpenChildUseCase<InactivateBedView>("InactivateBedView", bed), bed => bed != null && bed.AdmissionData == null && !bed.CurrentlyOutOfService);
            ReactivateBedCommand = new DelegateCommand<BedWrapper>(bed => PopupUseCaseService.OpenChildUseCase<ReactivateBedView>("ReactivateBedView", bed), bed => bed != null && bed.CurrentlyOutOfService);
            ViewAdmissionDetailCommand = new DelegateCommand<BedWrapper>(ExecuteViewAdmissionDetailCommand, IsOccupied);
            PrintASheetCommand = new DelegateCommand<BedWrapper>(ExecutePrintASheetCommand, IsOccupied);
        }

        [Import]
        public IPatientWorkspaceService PatientWorkspaceService { get; set; }

        public ObservableCollection<GroupWrapper> Wards
        {
            get { return wards; }
            set
            {
                wards = value;
                RaisePropertyChanged(() => Wards);
            }
        }

        /// <summary>
        /// The bed actions are offered only to users allowed to perform ADT actions.
        /// </summary>
        public bool ShowBedCommands
        {
            get { return showBedCommands; }
            set
            {
                showBedCommands = value;
                RaisePropertyChanged(() => ShowBedCommands);
            }
        }

        public ICommand AdmitPatientCommand { get; private set; }

        public ICommand TransferWardCommand { get; private set; }

        public ICommand TransferBedCommand { get; private set; }

        public ICommand TransferProviderCommand { get; private set; }

        public ICommand TransferTreatingSpecialityCommand { get; private set; }

        public ICommand DischargePatientCommand { get; private set; }

        public ICommand InactivateBedCommand { get; private set; }

        public ICommand ReactivateBedCommand { get; private set; }

        public ICommand ViewAdmissionDetailCommand { get; private set; }

        public ICommand PrintASheetCommand { get; private set; }

        public override void Initialize(NavigationContext navigationContext)
        {
            base.Initialize(navigationContext);
            // This flag is set only here, so a change to the user's rights shows only after the
            // board is initialized again.
            ShowBedCommands = ActionCatalog.CanExecute("CanPerformAdtActions", null);
            // Status and bed activation events reload from the server on the UI thread; with
            // keepSubscriberReferenceAlive false, the aggregator holds these handlers weakly.
            EventAggregator.Subscribe<InpatientStatusChanged>(e => LoadBeds(), ThreadOption.UIThread, false);
            EventAggregator.Subscribe<RoombedActivationChangedEvent>(e => LoadBeds(), ThreadOption.UIThread, false);
            InpatientAdmissionDataProvider.Subscribe(ObserveInpatientAdmissionDataProvider);
        }

        /// <summary>
        /// The board is rebuilt whenever the wards or statuses picked in the filter change.
        /// </summary>
        protected override void OnAdtStateLoaded()
        {
            base.OnAdtStateLoaded();
            // State.Wards is watched too because, when no ward is picked, the shown wards are all
            // of them.
            State.SelectedWards.CollectionChanged += OnFilterChanged;
            State.SelectedStatuses.CollectionChanged += OnFilterChanged;
            State.Wards.CollectionChanged += OnFilterChanged;
        }

        protected override void ExecuteLoadCommand(DataLoadParameters loadParameters)
        {
            LoadBeds();
        }

        protected override void ExecuteReloadDataCommand(object mode)
        {
            // Only the WardBeds mode reloads this board; other modes, or an argument that is not
            // an AdtViewMode, are ignored.
            if (mode is AdtViewMode && (AdtViewMode)mode == AdtViewMode.WardBeds)
            {
                LoadBeds();
            }
        }

        public override void OnDivisionChanged(Client.Infrastructure.Events.DivisionChangedEvent args)
        {
            // Dropping the cache makes the next load fetch the new division's wards. The board is
            // emptied on the UI dispatcher, and nothing reloads until a load, a reload or a filter
            // change.
            wardBeds.Clear();
            Deployment.Current.Dispatcher.BeginInvoke(() => Wards.Clear());
        }

        protected override void ObserveInpatientAdmissionDataProvider(IList<CurrentInpatientAdmission> list)
        {
            // A null list counts as no admissions, so matching and the free-bed search can still
            // enumerate it; the rebuild is queued on the UI dispatcher because it changes the
            // bound Wards.
            admissions = list ?? new List<CurrentInpatientAdmission>();
            Deployment.Current.Dispatcher.BeginInvoke(BuildGroups);
        }

        /// <summary>
        /// Reloads the beds of the shown wards and the admissions; the board is built again as each
        /// part arrives.
        /// </summary>
        private void LoadBeds()
        {
            var shownWards = ShownWards().ToList();
            // With no State or no wards there is nothing to fetch, and the board and the busy flag
            // are left as they are.
            if (shownWards.Count == 0)
            {
                return;
            }

            IsBusy = true;
            // Sends one query per shown ward and merges them so they run together. Each ward is
            // cached as it arrives and a null reply is skipped; only when all queries have
            // completed is the busy flag cleared and the board built once.
            shownWards.Select(w => DataQueryService.GetDataItem<WardLocationConfiguration>("WardBeds", w.ID.ToString(), true, 5))
                .Merge()
                .Subscribe(ward =>
                {
                    if (ward != null)
                    {
                        wardBeds[ward.ID] = ward;
                    }
                }, () =>
                {
                    IsBusy = false;
                    BuildGroups();
                });
            // Admission lists pushed after this arrive through
            // ObserveInpatientAdmissionDataProvider and rebuild the board from the cache.
            InpatientAdmissionDataProvider.TrackAdmissions(true);
        }

        private IEnumerable<Ward> ShownWards()
        {
            if (State == null)
            {
                return Enumerable.Empty<Ward>();
            }

            return State.SelectedWards.Count > 0 ? State.SelectedWards : State.Wards;
        }

        private void OnFilterChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // If any shown ward lacks cached beds, every shown ward is fetched again; otherwise
            // the board is rebuilt from the cache, so picking a loaded ward or a status sends no
            // query.
            if (ShownWards().Any(w => !wardBeds.ContainsKey(w.ID)))
            {
                LoadBeds();
            }
            else
            {
                BuildGroups();
            }
        }

        /// <summary>
        /// One group per shown ward, one room per bed-name prefix before the dash ("413-A" is room
        /// 413), keeping only the beds whose status is picked in the filter.
        /// </summary>
        private void BuildGroups()
        {
            var groups = new List<GroupWrapper>();
            foreach (var ward in ShownWards().OrderBy(w => w.Name))
            {
                WardLocationConfiguration configuration;
                // A ward whose beds have not arrived, or came back without a list, gets no group,
                // while a ward whose beds are all filtered out still gets an empty group.
                if (!wardBeds.TryGetValue(ward.ID, out configuration) || configuration.Beds == null)
                {
                    continue;
                }

                var group = new GroupWrapper { WardLocationId = ward.ID, Name = ward.Name };
                foreach (var bed in configuration.Beds.OrderBy(b => b.Name))
                {
                    // A bed takes the first admission whose current room bed has the bed's ID; if
                    // none matches, the bed counts as free.
                    var wrapper = new BedWrapper
                    {
                        RoomBedId = bed.ID,
                        WardLocationId = ward.ID,
                        Name = bed.Name,
                        DescriptionOfUse = bed.Description != null ? bed.Description.Name : null,
                        CurrentlyOutOfService = bed.CurrentlyOutOfService,
                        OutOfServiceDates = bed.OutOfServiceDates,
                        AdmissionData = admissions.FirstOrDefault(a => a.CurrentRoomBed != null && a.CurrentRoomBed.ID == bed.ID)
                    };
                    // Occupied beats out of service, which beats open, so an occupied bed that is
                    // marked out of service still shows the occupied icon.
                    wrapper.Image = wrapper.AdmissionData != null ? IconNames.OccupiedBed : wrapper.CurrentlyOutOfService ? IconNames.ClosedBed : IconNames.OpenBed;

                    if (!IsShown(wrapper))
                    {
                        continue;
                    }

                    // The room name is everything before the first dash, so "ICU-2-B" goes into
                    // room "ICU"; a name without a dash is its own room, and a null name gives a
                    // null room name.
                    var roomName = bed.Name != null && bed.Name.Contains("-") ? bed.Name.Substring(0, bed.Name.IndexOf('-')) : bed.Name;
                    var room = group.Rooms.FirstOrDefault(r => r.Name == roomName);
                    if (room == null)
                    {
                        // The room keeps the ID of the first shown bed placed in it, which is its
                        // lowest-named bed because beds are taken in name order.
                        room = new RoomWrapper { Name = roomName, RoomBedId = bed.ID };
                        group.Rooms.Add(room);
                    }

                    room.Beds.Add(wrapper);
                }

                groups.Add(group);
            }

            // The existing collection is cleared and refilled rather than replaced, so bindings
            // keep the same Wards instance.
            Wards.Clear();
            Wards.AddRange(groups);
        }

        /// <summary>
        /// True when one of the bed's statuses is picked in the filter (or All is). An occupied
        /// bed is Observation when the patient's specialty is an observation one, else Occupied;
        /// a seriously ill (S/B) or do-not-resuscitate (D/B) patient counts under those too.
        /// </summary>
        private bool IsShown(BedWrapper bed)
        {
            var selected = State.SelectedStatuses.Select(s => s.Status).ToList();
            if (selected.Contains(ADTStatus.All))
            {
                return true;
            }

            var statuses = new List<ADTStatus>();
            if (bed.AdmissionData != null)
            {
                var specialty = bed.AdmissionData.CurrentFacilityTreatingSpecialty;
                // Observation and Occupied exclude each other, and the condition code can add more
                // statuses: a non-observation patient with code "B" counts as Occupied,
                // SeriouslyIll and DoNotResuscitate.
                statuses.Add(specialty != null && specialty.IsObservation ? ADTStatus.Observation : ADTStatus.OccupiedBeds);
                var condition = bed.AdmissionData.Patient != null && bed.AdmissionData.Patient.Condition != null ? bed.AdmissionData.Patient.Condition.Code : null;
                if (condition == "S" || condition == "B")
                {
                    statuses.Add(ADTStatus.SeriouslyIll);
                }

                if (condition == "D" || condition == "B")
                {
                    statuses.Add(ADTStatus.DoNotResuscitate);
                }
            }
            else
            {
                statuses.Add(bed.CurrentlyOutOfService ? ADTStatus.OutOfService : ADTStatus.AvailableBeds);
            }

            // The bed is shown when any one of its statuses is picked; when no status is picked,
            // no bed passes.
            return statuses.Any(selected.Contains);
        }

        private static bool IsOccupied(BedWrapper bed)
        {
            return bed != null && bed.AdmissionData != null;
        }

        /// <summary>
        /// Admits into the chosen free bed: the popup gets the ward, the bed and the ward's free beds.
        /// </summary>
        private void ExecuteAdmitPatientCommand(BedWrapper bed)
        {
            var freeBeds = new List<RoomBed>();
            WardLocationConfiguration configuration;
            if (wardBeds.TryGetValue(bed.WardLocationId, out configuration) && configuration.Beds != null)
            {
                // Free beds are the in-service beds of the same ward with no current admission,
                // including the clicked bed itself; if the ward is not cached, the popup gets an
                // empty list.
                freeBeds.AddRange(configuration.Beds.Where(b => !b.CurrentlyOutOfService && !admissions.Any(a => a.CurrentRoomBed != null && a.CurrentRoomBed.ID == b.ID)));
            }

            PopupUseCaseService.OpenChildUseCase<AdmitPatientView>("AdmitPatientView", bed.WardLocationId, bed.RoomBedId, freeBeds);
        }

        private void OpenInpatientPopup<TView>(BedWrapper bed, string viewName) where TView : class
        {
            // Inpatient popups get only the admission, not the bed, and the occupied-bed check
            // keeps it non-null.
            PopupUseCaseService.OpenChildUseCase<TView>(viewName, bed.AdmissionData);
        }

        private void ExecuteViewAdmissionDetailCommand(BedWrapper bed)
        {
            var admission = bed.AdmissionData;
            // The admission and ward IDs go as strings and this board's view name goes as
            // ReturnUri; the use case opens in the workspace of the admission's patient.
            var query = new UriQuery
            {
                { AdtParameterNames.InpatientAdmissionId, admission.ID.ToString() },
                { AdtParameterNames.WardId, bed.WardLocationId.ToString() },
                { AdtParameterNames.ReturnUri, AdtViewNames.AdtBedGridView }
            };
            PatientWorkspaceService.OpenPatientUseCase(admission.Patient.ID, AdtViewNames.PatientAdmissionDetailView, query);
        }

        private void ExecutePrintASheetCommand(BedWrapper bed)
        {
            // The report is named by its assembly-qualified type name, so renaming the report type
            // or its assembly means changing this string; the popup also gets the admission and
            // patient IDs.
            var item = new ReportItem
            {
                Name = "Print A-Sheet",
                ReportName = "Brinotec.Modules.Adt.Reports.ASheetVista, Brinotec.Modules.Adt.Reports, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"
            };
            PopupUseCaseService.OpenChildUseCase<ADTReportViewer>("ADTReportViewer", item, bed.AdmissionData.ID, bed.AdmissionData.Patient.ID);
        }
    }
}
