/*
 * Drives a dialog that moves a current inpatient to another ward and bed. Each message property
 * setter raises change notification and re-runs validation, so the form's valid state follows
 * every edit. Initialize and the patient and admission change handlers rebuild the ward list
 * without the patient's current ward. Choosing a ward through WardSelectionChangedCommand reloads
 * the bed list from a data query. The default command maps the view model onto a TransferWard
 * message and sends it, then publishes InpatientStatusChanged on success or shows the response
 * code on failure, and closes the popup in both cases.
 */
namespace Brinotec.Modules.Adt.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using Brinotec.Client.Infrastructure.Commands;
    using Brinotec.Client.Infrastructure.Extensions;
    using Brinotec.Common.Models;
    using Messages;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using FluentValidation;
	using Validators;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TransferWardViewModel : AdtInpatientEditViewModelBase
    {
        #region Message Parameters

        /// <summary>
        /// Backing fields for the properties below, which AutoMapper copies onto the TransferWard
        /// message in ExecuteDefaultCommand.
        /// </summary>
        private string _MessageId;
        private string _AdmissionId;
        private DateTime _TransferDateTime;
        private string _SpecialtyId;
        private string _AttendingPhysicianId;
        private string _Comments;
        private long _WardLocationId;
        private long _RoomBedId;

        public string MessageId
        {
            get { return _MessageId; }
            set
            {
                _MessageId = value;
                this.RaisePropertyChanged(() => MessageId);
                // Validate runs on every set, so validation sees each new value at once; every
                // setter in this region follows the same pattern.
                Validate();
            }
        }
        public string AdmissionId
        {
            get { return _AdmissionId; }
            set
            {
                _AdmissionId = value;
                this.RaisePropertyChanged(() => AdmissionId);
                Validate();
            }
        }
        public DateTime TransferDateTime
        {
            get { return _TransferDateTime; }
            set
            {
                _TransferDateTime = value;
                this.RaisePropertyChanged(() => TransferDateTime);
                Validate();
            }
        }
        public string SpecialtyId
        {
            get { return _SpecialtyId; }
            set
            {
                _SpecialtyId = value;
                this.RaisePropertyChanged(() => SpecialtyId);
                Validate();
            }
        }
        public string AttendingPhysicianId
        {
            get { return _AttendingPhysicianId; }
            set
            {
                _AttendingPhysicianId = value;
                this.RaisePropertyChanged(() => AttendingPhysicianId);
                Validate();
            }
        }
        public string Comments
        {
            get { return _Comments; }
            set
            {
                _Comments = value;
                this.RaisePropertyChanged(() => Comments);
                Validate();
            }
        }
        /// <summary>
        /// Zero means no ward is chosen, and ExecuteWardSelectionChanged returns early on it;
        /// setting this alone does not reload the beds.
        /// </summary>
        public long WardLocationId
        {
            get { return _WardLocationId; }
            set
            {
                _WardLocationId = value;
                this.RaisePropertyChanged(() => WardLocationId);
                Validate();
            }
        }
        public long RoomBedId
        {
            get { return _RoomBedId; }
            set
            {
                _RoomBedId = value;
                this.RaisePropertyChanged(() => RoomBedId);
                Validate();
            }
        }

        #endregion

        public TransferWardViewModel()
        {
            Title = "Ward Transfer";
            Validator = new TransferWardViewModelValidator();
            // The collections start empty rather than null, so bindings and the Clear and AddRange
            // calls in ExecuteWardSelectionChanged work before any data arrives.
            RoomBeds = new List<Shared.Models.RoomBed>();
            FilteredRoomBeds = new System.Collections.ObjectModel.ObservableCollection<Shared.Models.RoomBed>();

            WardSelectionChangedCommand = new DelegateCommand(ExecuteWardSelectionChanged);
            FacilityTreatingSpecialties = new System.Collections.ObjectModel.ObservableCollection<FacilityTreatingSpecialty>();
            FacilityTreatingSpecialtiesSearchCommand = new DelegateCommand<AutoCompleteSearchCommandArgs>(ExecuteFacilityTreatingSpecialtiesSearchCommand);
        }

        public bool AddFacilityTreatingSpecialty { get; set;}

        public override string ToString()
        {
            return "Transfer Ward";
        }

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            if (null != InpatientAdmission)
            {
                // Keeps every ward except the current one: wards 1, 2 and 3 with current ward 2
                // give 1 and 3. When the admission has no current ward location, the condition is
                // false for all wards, so the list is empty.
                this.Wards = State.Wards.Where(x => this.InpatientAdmission.CurrentWardLocation != null && this.InpatientAdmission.CurrentWardLocation.ID != x.ID).ToList();
                // Shows the admission's existing specialty alongside the new choice.
                this.CurrentFacilityTreatingSpecialty = this.InpatientAdmission.CurrentFacilityTreatingSpecialty;
            }

            // Dirty tracking starts only after the ward list and specialty are set, so the IsDirty
            // check in ExecuteDefaultCommand follows later edits.
            BeginDirtyTracking();
        }

        protected override void ExecuteDefaultCommand(object obj)
        {
            // An invalid or unchanged form sends nothing. IsBusy stays false and the popup stays
            // open.
            if (!Validate()) return;
            if (!IsDirty) return;

            IsBusy = true;
            var command = new Messages.TransferWard();
            // AutoMapper fills the message from the matching members of this view model, such as
            // the ward, bed and transfer time.
            AutoMapper.Mapper.Map(this, command);

            MessageService.Execute(command).Subscribe(resp =>
            {
                // Only the first response is read; success and failure both go on to close the
                // popup below.
                if (resp[0].ResponseType == Common.Messages.ResponseType.Success)
                {
                    // The event carries the ward and bed chosen in this dialog.
                    var payload = new Events.InpatientStatusChanged()
                    {
                        PatientId = this.Patient.ID,
                        WardLocationId = this.WardLocationId,
                        RoomBedId = this.RoomBedId,
                        AdmissionId = this.InpatientAdmission.ID,
                        IsInpatient = true
                    };
                    EventAggregator.Publish(payload);
                }
                else
                {
                    // On failure the response code becomes the error text, passed with the
                    // "Transfer Ward" string from ToString.
                    var msg = resp[0].ResponseCode;
                    this.WorkspaceService.ShowError(this.ToString(), msg);
                }

                // Closing is queued on the UI dispatcher rather than done inline in the
                // subscription callback.
                Deployment.Current.Dispatcher.BeginInvoke(
                   () => PopupUseCaseService.CloseChildUseCase(this));

                // Completion is signalled after the first response whether or not the transfer
                // succeeded. IsBusy is cleared by the completion handler passed as the second
                // argument.
                DefaultCommandCompletedObserver.OnCompleted();
            }, () => { this.IsBusy = false; });
        }

        protected override void ExecutePatientSelectedCommand()
        {
            base.ExecutePatientSelectedCommand();
            // Only the ward list is refreshed here; the current specialty keeps its value.
            if (null != InpatientAdmission)
            {
                this.Wards = State.Wards.Where(x => this.InpatientAdmission.CurrentWardLocation != null && this.InpatientAdmission.CurrentWardLocation.ID != x.ID).ToList();
            }
        }

        protected override void ExecuteInpatientAdmissionChangedCommand(Shared.Models.CurrentInpatientAdmission inpatientAdmission)
        {
            if (null != inpatientAdmission)
            {
                // The null check is on the argument, while the filter reads the InpatientAdmission
                // property. The specialty on the next line comes from the argument.
                this.Wards = State.Wards.Where(x => this.InpatientAdmission.CurrentWardLocation != null && this.InpatientAdmission.CurrentWardLocation.ID != x.ID).ToList();
                this.CurrentFacilityTreatingSpecialty = inpatientAdmission?.CurrentFacilityTreatingSpecialty;
            }
        }

        private ObservableCollection<FacilityTreatingSpecialty> facilityTreatingSpecialties;
        public ObservableCollection<FacilityTreatingSpecialty> FacilityTreatingSpecialties
        {
            get { return facilityTreatingSpecialties; }
            set
            {
                facilityTreatingSpecialties = value;
                RaisePropertyChanged(() => FacilityTreatingSpecialties);
            }
        }

        private FacilityTreatingSpecialty selectedFacilityTreatingSpecialty;
        public FacilityTreatingSpecialty SelectedFacilityTreatingSpecialty
        {
            get { return selectedFacilityTreatingSpecialty; }
            set
            {
                selectedFacilityTreatingSpecialty = value;
                RaisePropertyChanged(() => SelectedFacilityTreatingSpecialty);
            }
        }

        private FacilityTreatingSpecialty currentFacilityTreatingSpecialty;
        public FacilityTreatingSpecialty CurrentFacilityTreatingSpecialty
        {
            get { return currentFacilityTreatingSpecialty; }
            set
            {
                currentFacilityTreatingSpecialty = value;
                RaisePropertyChanged(() => CurrentFacilityTreatingSpecialty);
            }
        }


        public System.Windows.Input.ICommand FacilityTreatingSpecialtiesSearchCommand { get; set; }

        private List<Shared.Models.RoomBed> roomBeds;
        public List<Shared.Models.RoomBed> RoomBeds
        {
            get { return roomBeds; }
            set
            {
                roomBeds = value;
                RaisePropertyChanged(() => RoomBeds);
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<Shared.Models.RoomBed> filteredRoomBeds;
        public System.Collections.ObjectModel.ObservableCollection<Shared.Models.RoomBed> FilteredRoomBeds
        {
            get { return filteredRoomBeds; }
            set
            {
                filteredRoomBeds = value;
                RaisePropertyChanged(() => FilteredRoomBeds);
            }
        }

        private List<Ward> wards;
        public List<Ward> Wards
        {
            get { return wards; }
            set
            {
                wards = value;
                RaisePropertyChanged(() => Wards);
            }
        }

        public System.Windows.Input.ICommand WardSelectionChangedCommand { get; set; }
        private void ExecuteWardSelectionChanged()
        {
            // A WardLocationId of 0 means no ward is selected, so the bed list and the busy flag
            // are left untouched.
            if (0 == WardLocationId) return;
            IsBusy = true;
            FilteredRoomBeds.Clear();
            // The patient's current bed goes first when it belongs to the selected ward. For
            // example, a bed linked to wards 4 and 7 appears when ward 7 is chosen. All other beds
            // come only from the query.
            if (null != InpatientAdmission.CurrentRoomBed)
            {
                if (InpatientAdmission.CurrentRoomBed.Wards.Any(x => x.ID == WardLocationId))
                {
                    FilteredRoomBeds.Add(InpatientAdmission.CurrentRoomBed);
                }
            }

            // The ward ID is formatted with the invariant culture so the query parameter does not
            // depend on the user's locale. Results arrive through the stream returned by
            // Buffered(500).
            var query = DataQueryService.GetDataItems<Adt.Shared.Models.RoomBed>("AvailableBeds", WardLocationId.ToString(CultureInfo.InvariantCulture)).Buffered(500);
            query.Subscribe(xList =>
                {
                    // Each delivered batch is appended, so the list grows as results arrive.
                    // IsBusy returns to false only when the stream completes.
                    FilteredRoomBeds.AddRange(xList);
                }, () => { IsBusy = false; });
        }
    }
}
